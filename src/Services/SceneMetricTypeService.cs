/*
 * Manages a project's scene metric types by mapping between the SceneMetricType model and its edit
 * view model, with storage left to the metric type repository. Lookups and changes are scoped by
 * both project and metric type. The service takes the project ID first, while the repository calls
 * it makes take the metric type ID first, so the arguments are swapped on every such call.
 */
using PlotLine.Data;
using PlotLine.Models;
using PlotLine.ViewModels;

namespace PlotLine.Services;

public sealed class SceneMetricTypeService(IProjectRepository projects, ISceneMetricTypeRepository metricTypes)
    : ISceneMetricTypeService
{
    /// <summary>
    /// Returns null when the project does not exist. NewMetric is prefilled with the project ID for
    /// the add form.
    /// </summary>
    public async Task<ProjectSceneMetricsViewModel?> GetAsync(int projectId)
    {
        var project = await projects.GetAsync(projectId);
        if (project == null)
        {
            return null;
        }

        return new ProjectSceneMetricsViewModel
        {
            Project = project,
            Metrics = await metricTypes.ListForManagementAsync(projectId),
            NewMetric = new SceneMetricTypeEditViewModel { ProjectID = projectId }
        };
    }

    /// <summary>
    /// Returns null when the repository finds no metric type with this ID in this project.
    /// ProjectID comes from the argument, not from the stored record.
    /// </summary>
    public async Task<SceneMetricTypeEditViewModel?> GetEditAsync(int projectId, int metricTypeId)
    {
        var metric = await metricTypes.GetAsync(metricTypeId, projectId);
        return metric == null
            ? null
            : new SceneMetricTypeEditViewModel
            {
                MetricTypeID = metric.MetricTypeID,
                ProjectID = projectId,
                MetricName = metric.MetricName,
                Description = metric.Description,
                MinValue = metric.MinValue,
                MaxValue = metric.MaxValue,
                DefaultValue = metric.DefaultValue,
                SortOrder = metric.SortOrder,
                IsActive = metric.IsActive
            };
    }

    /// <summary>
    /// Every edit field is copied, including MetricTypeID, and the repository's integer result is
    /// returned unchanged.
    /// </summary>
    public Task<int> SaveAsync(SceneMetricTypeEditViewModel model) => metricTypes.SaveAsync(new SceneMetricType
    {
        MetricTypeID = model.MetricTypeID,
        ProjectID = model.ProjectID,
        MetricName = model.MetricName,
        Description = model.Description,
        MinValue = model.MinValue,
        MaxValue = model.MaxValue,
        DefaultValue = model.DefaultValue,
        SortOrder = model.SortOrder,
        IsActive = model.IsActive
    });

    public Task<bool> SetActiveAsync(int projectId, int metricTypeId, bool isActive)
    {
        return metricTypes.SetActiveAsync(metricTypeId, projectId, isActive);
    }

    /// <summary>
    /// The direction string is passed through unchanged; this method does not interpret it.
    /// </summary>
    public Task<bool> MoveAsync(int projectId, int metricTypeId, string direction)
    {
        return metricTypes.MoveAsync(metricTypeId, projectId, direction);
    }

    public Task AddMissingDefaultsAsync(int projectId) => metricTypes.AddMissingDefaultsAsync(projectId);

    public Task<bool> RemoveUnusedAsync(int projectId, int metricTypeId)
    {
        return metricTypes.RemoveUnusedAsync(metricTypeId, projectId);
    }
}
