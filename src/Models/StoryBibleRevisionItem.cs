namespace PlotLine.Models;

/// <summary>
/// A revision group name with an item count and an optional detail.
/// </summary>
public sealed class StoryBibleRevisionItem
{
    public string GroupName { get; set; } = string.Empty;
    public int ItemCount { get; set; }
    public string? Detail { get; set; }
}
