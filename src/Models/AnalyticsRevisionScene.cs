/*
 * A scene listed under a revision status, with the reason text for listing it.
 */
namespace PlotLine.Models;

public sealed class AnalyticsRevisionScene
{
    public int SceneID { get; set; }
    public string SceneLabel { get; set; } = string.Empty;
    public string RevisionStatusName { get; set; } = string.Empty;
    public string Reason { get; set; } = string.Empty;
}
