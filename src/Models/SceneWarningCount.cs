namespace PlotLine.Models;

/// <summary>
/// The warning count recorded for one scene.
/// </summary>
public sealed class SceneWarningCount
{
    public int SceneID { get; set; }
    public int WarningCount { get; set; }
}
