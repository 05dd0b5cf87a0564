/*
 * Defines the lane for one story asset: the asset, and for each scene slot, that scene's asset
 * events.
 */
using PlotLine.Models;

namespace PlotLine.ViewModels;

public sealed class AssetLaneViewModel
{
    public StoryAsset Asset { get; set; } = new();

    public IReadOnlyList<AssetLaneSceneViewModel> SceneSlots { get; set; } = [];
}

public sealed class AssetLaneSceneViewModel
{
    public Scene Scene { get; set; } = new();

    public IReadOnlyList<AssetEvent> Events { get; set; } = [];
}
