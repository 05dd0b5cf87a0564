/*
 * Page model listing a project's scene metric types, with a blank NewMetric model alongside them.
 */
using PlotLine.Models;

namespace PlotLine.ViewModels;

public sealed class ProjectSceneMetricsViewModel
{
    public Project Project { get; set; } = new();
    public IReadOnlyList<SceneMetricType> Metrics { get; set; } = Array.Empty<SceneMetricType>();
    public SceneMetricTypeEditViewModel NewMetric { get; set; } = new();
}
