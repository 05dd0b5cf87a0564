/*
 * Counts from a continuity check: total, new and resolved warnings.
 */
namespace PlotLine.Models;

public sealed class ContinuityValidationSummary
{
    public int WarningCount { get; set; }
    public int NewWarningCount { get; set; }
    public int ResolvedWarningCount { get; set; }
}
