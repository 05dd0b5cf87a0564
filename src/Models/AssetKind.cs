/*
 * The id and name of one asset kind.
 */
namespace PlotLine.Models;

public sealed class AssetKind
{
    public int AssetKindID { get; set; }
    public string KindName { get; set; } = string.Empty;
}
