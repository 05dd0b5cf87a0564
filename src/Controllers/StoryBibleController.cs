/*
 * Shows a project's story bible, narrowed by the optional search text q, and returns 404 when the
 * service returns null.
 */
using Microsoft.AspNetCore.Mvc;
using PlotLine.Services;

namespace PlotLine.Controllers;

public sealed class StoryBibleController : Controller
{
    private readonly IStoryBibleService _storyBible;

    public StoryBibleController(IStoryBibleService storyBible) { _storyBible = storyBible; }

    public async Task<IActionResult> Index(int projectId, string? q)
    {
        var model = await _storyBible.GetAsync(projectId, q);
        return model is null ? NotFound() : View(model);
    }
}
