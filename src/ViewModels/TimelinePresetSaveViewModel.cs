using PlotLine.Models;

namespace PlotLine.ViewModels;

public sealed class TimelinePresetSaveViewModel
{
    public int ProjectID { get; set; }
    public int? BookID { get; set; }
}
