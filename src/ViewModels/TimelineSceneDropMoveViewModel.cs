using PlotLine.Models;

namespace PlotLine.ViewModels;

public sealed class TimelineSceneDropMoveViewModel
{
    public int ProjectID { get; set; }
    public int? BookID { get; set; }
    public int? ReturnSelectedSceneID { get; set; }
}
