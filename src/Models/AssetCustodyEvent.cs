/*
 * A custody event for a story asset in a scene. The ids link records, and the nullable names carry
 * display text, including the custodian names as one string.
 */
namespace PlotLine.Models;

public sealed class AssetCustodyEvent
{
    public int AssetCustodyEventID { get; set; }
    public int StoryAssetID { get; set; }
    public string? AssetName { get; set; }
    public int SceneID { get; set; }
    public string? SceneTitle { get; set; }
    public int AssetCustodyEventTypeID { get; set; }
    public string? EventTypeName { get; set; }
    public string? Description { get; set; }
    public string? CustodianNames { get; set; }
}
