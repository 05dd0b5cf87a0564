/*
 * Holds one plot line's lane: the plot line and, for each scene slot, the thread events recorded
 * for that scene.
 */
using System.ComponentModel.DataAnnotations;
using PlotLine.Models;

namespace PlotLine.ViewModels;

public sealed class PlotLineLaneViewModel
{
    public PlotLineItem PlotLine { get; set; } = new();

    public IReadOnlyList<PlotLaneSceneViewModel> SceneSlots { get; set; } = [];
}

public sealed class PlotLaneSceneViewModel
{
    public Scene Scene { get; set; } = new();

    public IReadOnlyList<ThreadEvent> Events { get; set; } = [];
}
