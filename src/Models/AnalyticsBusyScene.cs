/*
 * Pairs a scene's id and label with the number of characters counted in it.
 */
namespace PlotLine.Models;

public sealed class AnalyticsBusyScene
{
    public int SceneID { get; set; }
    public string SceneLabel { get; set; } = string.Empty;
    public int CharacterCount { get; set; }
}
