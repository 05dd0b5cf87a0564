/*
 * A location's path text and the number of scenes that use it.
 */
namespace PlotLine.Models;

public sealed class AnalyticsLocationUsage
{
    public int LocationID { get; set; }
    public string LocationPath { get; set; } = string.Empty;
    public int SceneCount { get; set; }
}
