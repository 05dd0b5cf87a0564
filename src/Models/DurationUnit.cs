namespace PlotLine.Models;

public sealed class DurationUnit
{
}
