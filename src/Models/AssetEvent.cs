/*
 * An event for a story asset in a scene, with an optional move from one state to another. Most ids
 * have a nullable display name beside them.
 */
namespace PlotLine.Models;

public sealed class AssetEvent
{
    public int AssetEventID { get; set; }
    public int StoryAssetID { get; set; }
    public string? AssetName { get; set; }
    public int SceneID { get; set; }
    public string? SceneTitle { get; set; }
    public int AssetEventTypeID { get; set; }
    public int? FromStateID { get; set; }
    public string? FromStateName { get; set; }
    public int? ToStateID { get; set; }
    public string? ToStateName { get; set; }
    public string EventTitle { get; set; } = string.Empty;
    public string? EventDescription { get; set; }
}
