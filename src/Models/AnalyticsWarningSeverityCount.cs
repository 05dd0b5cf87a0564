/*
 * The warning count for one severity name.
 */
namespace PlotLine.Models;

public sealed class AnalyticsWarningSeverityCount
{
    public string SeverityName { get; set; } = string.Empty;
    public int WarningCount { get; set; }
}
