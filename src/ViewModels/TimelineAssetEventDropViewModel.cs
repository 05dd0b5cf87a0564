/*
 * Holds the values posted to record an asset event on a scene. Every nullable ID may arrive empty
 * and has to be checked before it is used.
 */
using PlotLine.Models;

namespace PlotLine.ViewModels;

public sealed class TimelineAssetEventDropViewModel
{
    public int SceneID { get; set; }
    public int? StoryAssetID { get; set; }
    public int AssetEventTypeID { get; set; }
    public int? ToStateID { get; set; }
    public string? EventTitle { get; set; }
    public int? ReturnProjectID { get; set; }
    public int? ReturnBookID { get; set; }
}
