namespace PlotLine.Models;

public sealed class RelationshipType
{
}
