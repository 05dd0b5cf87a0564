namespace PlotLine.Models;

public sealed class ProjectTimelineMetricSetting
{
}
