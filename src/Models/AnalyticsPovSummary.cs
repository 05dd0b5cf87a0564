/*
 * Scene count for one POV character; CharacterID and Percent may be null.
 */
namespace PlotLine.Models;

public sealed class AnalyticsPovSummary
{
    public int? CharacterID { get; set; }
    public string CharacterName { get; set; } = string.Empty;
    public int SceneCount { get; set; }
    public int? Percent { get; set; }
}
