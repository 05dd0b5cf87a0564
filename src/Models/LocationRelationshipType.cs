namespace PlotLine.Models;

/// <summary>
/// An ID and type-name pair for a location relationship type.
/// </summary>
public sealed class LocationRelationshipType
{
    public int LocationRelationshipTypeID { get; set; }
    public string TypeName { get; set; } = string.Empty;
}
