using PlotLine.Models;

namespace PlotLine.ViewModels;

/// <summary>
/// The dragged asset is the source, the one it was dropped on the target.
/// </summary>
public sealed class TimelineAssetDependencyDropViewModel
{
    public int SourceAssetID { get; set; }
    public int TargetAssetID { get; set; }
    public int? ReturnProjectID { get; set; }
    public int? ReturnBookID { get; set; }
}
