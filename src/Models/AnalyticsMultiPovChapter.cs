namespace PlotLine.Models;

public sealed class AnalyticsMultiPovChapter
{
}
