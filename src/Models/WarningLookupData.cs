/*
 * Holds the warning type and severity lists, both empty unless set.
 */
namespace PlotLine.Models;

public sealed class WarningLookupData
{
    public IReadOnlyList<WarningType> WarningTypes { get; set; } = Array.Empty<WarningType>();
    public IReadOnlyList<WarningSeverity> Severities { get; set; } = Array.Empty<WarningSeverity>();
}
