/*
 * Page model pairing a project with its plot threads for a list view.
 */
using PlotLine.Models;

namespace PlotLine.ViewModels;

public sealed class PlotThreadListViewModel
{
    public Project Project { get; set; } = new();
    public IReadOnlyList<PlotThread> PlotThreads { get; set; } = Array.Empty<PlotThread>();
}
