using PlotLine.Models;

namespace PlotLine.ViewModels;

public sealed class TimelineViewModel
{
}
