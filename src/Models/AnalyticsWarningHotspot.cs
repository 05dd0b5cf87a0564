namespace PlotLine.Models;

public sealed class AnalyticsWarningHotspot
{
}
