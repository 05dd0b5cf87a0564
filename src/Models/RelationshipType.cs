namespace PlotLine.Models;

/// <summary>
/// An ID and type-name pair for a relationship type.
/// </summary>
public sealed class RelationshipType
{
    public int RelationshipTypeID { get; set; }
    public string TypeName { get; set; } = string.Empty;
}
