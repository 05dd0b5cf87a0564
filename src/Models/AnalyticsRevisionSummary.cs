namespace PlotLine.Models;

public sealed class AnalyticsRevisionSummary
{
}
