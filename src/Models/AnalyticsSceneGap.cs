namespace PlotLine.Models;

public sealed class AnalyticsSceneGap
{
}
