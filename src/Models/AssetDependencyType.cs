/*
 * The id and name of one asset dependency type.
 */
namespace PlotLine.Models;

public sealed class AssetDependencyType
{
    public int AssetDependencyTypeID { get; set; }
    public string TypeName { get; set; } = string.Empty;
}
