namespace PlotLine.Models;

public sealed class AnalyticsBusyScene
{
}
