/*
 * Declares async management of a project's scene metric types: listing, saving, switching active
 * state, reordering, adding missing defaults and removing unused ones.
 */
using PlotLine.Models;

namespace PlotLine.Data;

public interface ISceneMetricTypeRepository
{
    Task<IReadOnlyList<SceneMetricType>> ListForManagementAsync(int projectId);
    /// <summary>
    /// The project id is passed along with the metric type id.
    /// </summary>
    Task<SceneMetricType?> GetAsync(int metricTypeId, int projectId);
    Task<int> SaveAsync(SceneMetricType metric);
    Task<bool> SetActiveAsync(int metricTypeId, int projectId, bool isActive);
    /// <summary>
    /// The direction is passed as a string, not an enum.
    /// </summary>
    Task<bool> MoveAsync(int metricTypeId, int projectId, string direction);
    Task AddMissingDefaultsAsync(int projectId);
    Task<bool> RemoveUnusedAsync(int metricTypeId, int projectId);
    Task<bool> HasProjectMetricsAsync(int projectId);
}
