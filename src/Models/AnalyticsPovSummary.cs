namespace PlotLine.Models;

public sealed class AnalyticsPovSummary
{
}
