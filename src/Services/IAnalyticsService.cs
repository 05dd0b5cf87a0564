/*
 * Declares one async story-health query for a project, narrowed by an optional book and decimal
 * chapter and scene ranges.
 */
using PlotLine.ViewModels;

namespace PlotLine.Services;

public interface IAnalyticsService
{
    Task<AnalyticsViewModel> GetStoryHealthAsync(int projectId, int? bookId, decimal? startChapterNumber, decimal? endChapterNumber, decimal? startSceneNumber, decimal? endSceneNumber);
}
