/*
 * A scene and the number of warnings it carries.
 */
namespace PlotLine.Models;

public sealed class AnalyticsWarningHotspot
{
    public int SceneID { get; set; }
    public string SceneLabel { get; set; } = string.Empty;
    public int WarningCount { get; set; }
}
