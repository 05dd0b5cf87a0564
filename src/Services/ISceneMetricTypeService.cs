/*
 * Declares async operations on scene metric types, scoped by project id and, for a single type,
 * also by a metric type id.
 */
using PlotLine.ViewModels;

namespace PlotLine.Services;

public interface ISceneMetricTypeService
{
    Task<ProjectSceneMetricsViewModel> GetAsync(int projectId);
    Task<SceneMetricTypeEditViewModel?> GetEditAsync(int projectId, int metricTypeId);
    Task<int> SaveAsync(SceneMetricTypeEditViewModel model);
    Task<bool> SetActiveAsync(int projectId, int metricTypeId, bool isActive);
    /// <summary>
    /// The direction arrives as a plain string, and the implementation decides which values it
    /// accepts.
    /// </summary>
    Task<bool> MoveAsync(int projectId, int metricTypeId, string direction);
    Task AddMissingDefaultsAsync(int projectId);
    Task<bool> RemoveUnusedAsync(int projectId, int metricTypeId);
}
