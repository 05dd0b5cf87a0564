namespace PlotLine.Models;

public sealed class AnalyticsThreadHealth
{
}
