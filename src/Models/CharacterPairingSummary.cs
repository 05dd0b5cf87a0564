/*
 * Two character names with their shared scene count and optional labels for the first and last
 * shared scenes.
 */
namespace PlotLine.Models;

public sealed class CharacterPairingSummary
{
    public string CharacterAName { get; set; } = string.Empty;
    public string CharacterBName { get; set; } = string.Empty;
    public int SharedSceneCount { get; set; }
    public string? FirstSceneLabel { get; set; }
    public string? LastSceneLabel { get; set; }
}
