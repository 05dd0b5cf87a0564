/*
 * The id and name of one asset custody event type.
 */
namespace PlotLine.Models;

public sealed class AssetCustodyEventType
{
    public int AssetCustodyEventTypeID { get; set; }
    public string TypeName { get; set; } = string.Empty;
}
