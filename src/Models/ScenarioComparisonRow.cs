namespace PlotLine.Models;

/// <summary>
/// One scene's position in the main order shown beside its position in a scenario; both positions
/// are text.
/// </summary>
public sealed class ScenarioComparisonRow
{
    public int SceneID { get; set; }
    public string SceneTitle { get; set; } = string.Empty;
    public string MainPosition { get; set; } = string.Empty;
    public string ScenarioPosition { get; set; } = string.Empty;
}
