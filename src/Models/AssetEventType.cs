/*
 * The id and name of one asset event type.
 */
namespace PlotLine.Models;

public sealed class AssetEventType
{
    public int AssetEventTypeID { get; set; }
    public string TypeName { get; set; } = string.Empty;
}
