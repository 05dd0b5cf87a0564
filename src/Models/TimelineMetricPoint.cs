namespace PlotLine.Models;

/// <summary>
/// One scene's value for one metric type; Value is nullable.
/// </summary>
public sealed class TimelineMetricPoint
{
    public int SceneID { get; set; }
    public int MetricTypeID { get; set; }
    public int? Value { get; set; }
}
