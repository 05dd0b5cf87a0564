/*
 * Scene count and an optional percentage for one revision status.
 */
namespace PlotLine.Models;

public sealed class AnalyticsRevisionSummary
{
    public string RevisionStatusName { get; set; } = string.Empty;
    public int SceneCount { get; set; }
    public int? Percent { get; set; }
}
