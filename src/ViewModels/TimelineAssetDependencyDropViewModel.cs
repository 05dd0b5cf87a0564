using PlotLine.Models;

namespace PlotLine.ViewModels;

public sealed class TimelineAssetDependencyDropViewModel
{
    public int? ReturnProjectID { get; set; }
    public int? ReturnBookID { get; set; }
}
