namespace PlotLine.Models;

/// <summary>
/// Holds one metric type ID for a project's timeline metric setting.
/// </summary>
public sealed class ProjectTimelineMetricSetting
{
    public int MetricTypeID { get; set; }
}
