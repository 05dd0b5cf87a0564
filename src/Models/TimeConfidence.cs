namespace PlotLine.Models;

public sealed class TimeConfidence
{
}
