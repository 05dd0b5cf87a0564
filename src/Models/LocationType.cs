namespace PlotLine.Models;

/// <summary>
/// An ID and type-name pair for a location type.
/// </summary>
public sealed class LocationType
{
    public int LocationTypeID { get; set; }
    public string TypeName { get; set; } = string.Empty;
}
