/*
 * Links a source asset to a target asset by dependency type, optionally naming a required state
 * for the source and a blocked state for the target.
 */
namespace PlotLine.Models;

public sealed class AssetDependency
{
    public int AssetDependencyID { get; set; }
    public int SourceAssetID { get; set; }
    public int TargetAssetID { get; set; }
    public int AssetDependencyTypeID { get; set; }
    public int? SourceRequiredStateID { get; set; }
    public int? TargetBlockedStateID { get; set; }
    public string? Description { get; set; }
}
