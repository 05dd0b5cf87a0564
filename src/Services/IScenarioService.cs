/*
 * Declares the scenario workflow: listing, building a create model for a project and an optional
 * book, creating, showing a timeline, moving scenes, validating, comparing, applying and archiving
 * scenarios.
 */
using PlotLine.Models;
using PlotLine.ViewModels;

namespace PlotLine.Services;

public interface IScenarioService
{
    Task<ScenarioListViewModel> ListAsync(int projectId);
    Task<ScenarioCreateViewModel> GetCreateAsync(int projectId, int? bookId);
    Task<int> CreateAsync(ScenarioCreateViewModel model);
    Task<ScenarioTimelineViewModel> GetTimelineAsync(int scenarioId);
    Task MoveSceneAsync(int scenarioId, int sceneId, int? anchorSceneId, int? targetChapterId, string? position);
    Task<int> ValidateAsync(int scenarioId);
    Task<ScenarioCompareViewModel> CompareAsync(int scenarioId);
    Task ApplyAsync(int scenarioId);
    Task ArchiveAsync(int scenarioId);
}
