namespace PlotLine.Models;

/// <summary>
/// One metric's value on a scene. Value is nullable, so a metric with no value stays distinct from
/// zero.
/// </summary>
public sealed class SceneMetricValue
{
    public int MetricTypeID { get; set; }
    public int? Value { get; set; }
    public string? Notes { get; set; }
}
