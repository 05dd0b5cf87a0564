/*
 * Declares a single async lookup by project id that also takes an optional, nullable query string.
 */
using PlotLine.ViewModels;

namespace PlotLine.Services;

public interface IStoryBibleService
{
    Task<StoryBibleViewModel> GetAsync(int projectId, string? query);
}
