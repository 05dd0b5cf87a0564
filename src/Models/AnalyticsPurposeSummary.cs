/*
 * The number of scenes that carry a given purpose name.
 */
namespace PlotLine.Models;

public sealed class AnalyticsPurposeSummary
{
    public string PurposeName { get; set; } = string.Empty;
    public int SceneCount { get; set; }
}
