/*
 * One character's appearance count, with optional labels for the first and last scenes.
 */
namespace PlotLine.Models;

public sealed class AnalyticsCharacterAppearance
{
    public int CharacterID { get; set; }
    public string CharacterName { get; set; } = string.Empty;
    public int AppearanceCount { get; set; }
    public string? FirstSceneLabel { get; set; }
    public string? LastSceneLabel { get; set; }
}
