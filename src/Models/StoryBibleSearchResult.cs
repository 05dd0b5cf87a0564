namespace PlotLine.Models;

/// <summary>
/// One search hit with its result type, title and an optional detail.
/// </summary>
public sealed class StoryBibleSearchResult
{
    public string ResultType { get; set; } = string.Empty;
    public string Title { get; set; } = string.Empty;
    public string? Detail { get; set; }
}
