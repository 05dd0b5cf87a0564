/*
 * Holds one asset's health figures: its event count, last scene label, scenes since its last
 * event, and a note.
 */
namespace PlotLine.Models;

public sealed class AnalyticsAssetHealth
{
    public int StoryAssetID { get; set; }
    public string AssetName { get; set; } = string.Empty;
    public string? CurrentStateName { get; set; }
    public int EventCount { get; set; }
    public string? LastSceneLabel { get; set; }
    public int? ScenesSinceLastEvent { get; set; }
    public string HealthNote { get; set; } = string.Empty;
}
