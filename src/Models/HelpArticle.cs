/*
 * One help article with its metadata, its Markdown body, its relative source path and any
 * validation issues found for it.
 */
namespace PlotLine.Models;

public sealed class HelpArticle
{
    public string Title { get; set; } = string.Empty;
    public string Category { get; set; } = string.Empty;
    public IReadOnlyList<string> Tags { get; set; } = Array.Empty<string>();
    public string ContextKey { get; set; } = string.Empty;
    public string Micro { get; set; } = string.Empty;
    public string QuickTitle { get; set; } = string.Empty;
    public string QuickSummary { get; set; } = string.Empty;
    public string Screenshot { get; set; } = string.Empty;
    public string MarkdownContent { get; set; } = string.Empty;
    public string RelativePath { get; set; } = string.Empty;
    public IReadOnlyList<string> ValidationIssues { get; set; } = Array.Empty<string>();
    /// <summary>
    /// IsValid is derived, not stored. An article with zero issues, including the default empty
    /// list, counts as valid, and a single issue string makes it invalid.
    /// </summary>
    public bool IsValid => ValidationIssues.Count == 0;
}
