/*
 * The id and name of one asset state.
 */
namespace PlotLine.Models;

public sealed class AssetState
{
    public int AssetStateID { get; set; }
    public string StateName { get; set; } = string.Empty;
}
