/*
 * The warning count for one warning type name.
 */
namespace PlotLine.Models;

public sealed class AnalyticsWarningTypeCount
{
    public string WarningTypeName { get; set; } = string.Empty;
    public int WarningCount { get; set; }
}
