namespace PlotLine.Models;

/// <summary>
/// Records that a story asset is at a location in a given scene. Names are copied beside the IDs,
/// and the description is optional.
/// </summary>
public sealed class SceneAssetLocation
{
    public int SceneAssetLocationID { get; set; }
    public int SceneID { get; set; }
    public string? SceneTitle { get; set; }
    public int StoryAssetID { get; set; }
    public string? AssetName { get; set; }
    public int LocationID { get; set; }
    public string? LocationName { get; set; }
    public string? Description { get; set; }
}
