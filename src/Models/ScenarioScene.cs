namespace PlotLine.Models;

/// <summary>
/// A scene's ID, chapter ID and title, as listed within a scenario.
/// </summary>
public sealed class ScenarioScene
{
    public int SceneID { get; set; }
    public int ChapterID { get; set; }
    public string SceneTitle { get; set; } = string.Empty;
}
