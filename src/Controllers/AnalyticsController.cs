/*
 * Shows the story-health analytics view for a project, optionally narrowed by book and by chapter
 * and scene number ranges.
 */
using Microsoft.AspNetCore.Mvc;
using PlotLine.Services;

namespace PlotLine.Controllers;

public sealed class AnalyticsController : Controller
{
    private readonly IAnalyticsService _analytics;
    public AnalyticsController(IAnalyticsService analytics) => _analytics = analytics;

    public async Task<IActionResult> Index(int projectId, int? bookId, decimal? startChapterNumber, decimal? endChapterNumber, decimal? startSceneNumber, decimal? endSceneNumber)
    {
        var model = await _analytics.GetStoryHealthAsync(projectId, bookId, startChapterNumber, endChapterNumber, startSceneNumber, endSceneNumber);
        // A null model from the service becomes a 404 rather than an empty view.
        return model == null ? NotFound() : View(model);
    }
}
