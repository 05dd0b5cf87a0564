namespace PlotLine.Models;

/// <summary>
/// An item that needs attention, grouped by category, with a title and an optional detail.
/// </summary>
public sealed class StoryBibleAttentionItem
{
    public string Category { get; set; } = string.Empty;
    public string Title { get; set; } = string.Empty;
    public string? Detail { get; set; }
}
