namespace PlotLine.Models;

public sealed class TimelineMetricPoint
{
}
