namespace PlotLine.Models;

public sealed class AnalyticsWarningTypeCount
{
}
