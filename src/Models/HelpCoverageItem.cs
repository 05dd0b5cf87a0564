/*
 * Records whether the help file for a context key is valid. Here IsValid is set directly rather
 * than derived from ValidationIssues.
 */
namespace PlotLine.Models;

public sealed class HelpCoverageItem
{
    public string ContextKey { get; set; } = string.Empty;
    public string FilePath { get; set; } = string.Empty;
    public bool IsValid { get; set; }
    public IReadOnlyList<string> ValidationIssues { get; set; } = Array.Empty<string>();
}
