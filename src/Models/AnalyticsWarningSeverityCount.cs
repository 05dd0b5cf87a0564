namespace PlotLine.Models;

public sealed class AnalyticsWarningSeverityCount
{
}
