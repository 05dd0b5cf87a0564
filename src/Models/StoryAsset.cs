namespace PlotLine.Models;

/// <summary>
/// A story asset in a project. It records the asset's kind, importance, current state and current
/// location, along with a resolved flag and a quick-add bar flag.
/// </summary>
public sealed class StoryAsset
{
    public int StoryAssetID { get; set; }
    public int ProjectID { get; set; }
    public string AssetName { get; set; } = string.Empty;
    public int AssetKindID { get; set; }
    public string? KindName { get; set; }
    public string? Description { get; set; }
    public int Importance { get; set; }
    /// <summary>
    /// The current state and location are nullable, so an asset may have neither. KindName and
    /// CurrentLocationName are text copies carried beside the IDs.
    /// </summary>
    public int? CurrentStateID { get; set; }
    public int? CurrentLocationID { get; set; }
    public string? CurrentLocationName { get; set; }
    public bool IsResolved { get; set; }
    public bool ShowInQuickAddBar { get; set; }
}
