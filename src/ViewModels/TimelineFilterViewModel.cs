using PlotLine.Models;

namespace PlotLine.ViewModels;

public sealed class TimelineFilterViewModel
{
    public int ProjectID { get; set; }
    public int? BookID { get; set; }
    public string? FocusType { get; set; }
    public int? FocusID { get; set; }
}
