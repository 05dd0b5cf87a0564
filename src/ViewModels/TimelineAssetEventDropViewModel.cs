using PlotLine.Models;

namespace PlotLine.ViewModels;

public sealed class TimelineAssetEventDropViewModel
{
    public int SceneID { get; set; }
    public int? ReturnProjectID { get; set; }
    public int? ReturnBookID { get; set; }
}
