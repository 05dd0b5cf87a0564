namespace PlotLine.Models;

public sealed class AnalyticsLocationUsage
{
}
