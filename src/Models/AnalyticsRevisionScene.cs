namespace PlotLine.Models;

public sealed class AnalyticsRevisionScene
{
}
