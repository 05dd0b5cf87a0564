/*
 * One metric type offered as a choice, with its description, its place in the list and whether it
 * is selected.
 */
using PlotLine.Models;

namespace PlotLine.ViewModels;

public sealed class TimelineMetricSettingOptionViewModel
{
    public int MetricTypeID { get; set; }
    public string MetricName { get; set; } = string.Empty;
    public string? Description { get; set; }
    public int SortOrder { get; set; }
    public bool IsSelected { get; set; }
}
