namespace PlotLine.Models;

/// <summary>
/// An ID and state-name pair for a knowledge state.
/// </summary>
public sealed class KnowledgeState
{
    public int KnowledgeStateID { get; set; }
    public string StateName { get; set; } = string.Empty;
}
