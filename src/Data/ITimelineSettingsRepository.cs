/*
 * Declares async reads of a project's timeline settings and metric options, and a save that takes
 * the settings with the chosen metric type ids.
 */
using PlotLine.Models;

namespace PlotLine.Data;

public interface ITimelineSettingsRepository
{
    Task<ProjectTimelineSettings?> GetAsync(int projectId);
    Task<IReadOnlyList<SceneMetricType>> ListMetricTypesAsync(int projectId);
    Task<IReadOnlyList<ProjectTimelineMetricSetting>> ListMetricSettingsAsync(int projectId);
    Task SaveAsync(ProjectTimelineSettings settings, IEnumerable<int> metricTypeIds);
}
