/*
 * Page model pairing a project with the plot line items listed for it.
 */
using PlotLine.Models;

namespace PlotLine.ViewModels;

public sealed class PlotLineListViewModel
{
    public Project Project { get; set; } = new();
    public IReadOnlyList<PlotLineItem> PlotLines { get; set; } = Array.Empty<PlotLineItem>();
}
