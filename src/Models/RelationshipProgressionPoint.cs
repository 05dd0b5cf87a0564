namespace PlotLine.Models;

public sealed class RelationshipProgressionPoint
{
}
