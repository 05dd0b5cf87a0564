/*
 * Pairs a scene-move preview with its request and a list of current continuity warnings.
 */
using PlotLine.Models;

namespace PlotLine.ViewModels;

public sealed class SceneMovePreviewViewModel
{
    public SceneMovePreview Preview { get; set; } = new();

    public SceneMoveRequestViewModel Request { get; set; } = new();

    public IReadOnlyList<ContinuityWarning> CurrentWarnings { get; set; } = [];
}
