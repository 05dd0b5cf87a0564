/*
 * One named metric value at a scene, located by a global index and by decimal chapter and scene
 * numbers.
 */
namespace PlotLine.Models;

public sealed class AnalyticsMetricPoint
{
    public string MetricName { get; set; } = string.Empty;
    public int GlobalSceneIndex { get; set; }
    public int SceneID { get; set; }
    public decimal ChapterNumber { get; set; }
    public decimal SceneNumber { get; set; }
    public int Value { get; set; }
}
