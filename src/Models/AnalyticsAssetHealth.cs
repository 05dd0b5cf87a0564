namespace PlotLine.Models;

public sealed class AnalyticsAssetHealth
{
}
