namespace PlotLine.Models;

public sealed class TimeMode
{
}
