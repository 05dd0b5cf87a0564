/*
 * A scene and a text description of the gap found there.
 */
namespace PlotLine.Models;

public sealed class AnalyticsSceneGap
{
    public int SceneID { get; set; }
    public string SceneLabel { get; set; } = string.Empty;
    public string GapDescription { get; set; } = string.Empty;
}
