using PlotLine.Models;

namespace PlotLine.ViewModels;

public sealed class SceneMetricTypeEditViewModel
{
    public int MetricTypeID { get; set; }
    public int ProjectID { get; set; }
    public string MetricName { get; set; } = string.Empty;
    public string? Description { get; set; }
    public int MinValue { get; set; }
    public int MaxValue { get; set; }
    public int DefaultValue { get; set; }
    public int SortOrder { get; set; }
    public bool IsActive { get; set; }
}
