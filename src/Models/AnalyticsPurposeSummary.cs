namespace PlotLine.Models;

public sealed class AnalyticsPurposeSummary
{
}
