namespace PlotLine.Models;

/// <summary>
/// An ID and state-name pair for a relationship state.
/// </summary>
public sealed class RelationshipState
{
    public int RelationshipStateID { get; set; }
    public string StateName { get; set; } = string.Empty;
}
