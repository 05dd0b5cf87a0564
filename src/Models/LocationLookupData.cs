namespace PlotLine.Models;

/// <summary>
/// Bundles the location type list and the location relationship type list; each defaults to an
/// empty array.
/// </summary>
public sealed class LocationLookupData
{
    public IReadOnlyList<LocationType> LocationTypes { get; set; } = Array.Empty<LocationType>();
    public IReadOnlyList<LocationRelationshipType> RelationshipTypes { get; set; } = Array.Empty<LocationRelationshipType>();
}
