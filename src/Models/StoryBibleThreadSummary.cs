namespace PlotLine.Models;

/// <summary>
/// A thread's title, status and importance, with its event history as a single text field.
/// </summary>
public sealed class StoryBibleThreadSummary
{
    public string ThreadTitle { get; set; } = string.Empty;
    public string? ThreadStatusName { get; set; }
    public int Importance { get; set; }
    public string? EventHistory { get; set; }
}
