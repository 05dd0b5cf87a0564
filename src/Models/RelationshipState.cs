namespace PlotLine.Models;

public sealed class RelationshipState
{
}
