namespace PlotLine.Models;

/// <summary>
/// Per-project switches for the timeline layers: scene cards, metric shape, plot lines, story
/// assets, character appearances and warnings. All of them start false.
/// </summary>
public sealed class ProjectTimelineSettings
{
    public int ProjectID { get; set; }
    public bool ShowSceneCards { get; set; }
    public bool ShowMetricShape { get; set; }
    public bool ShowPlotLines { get; set; }
    public bool ShowStoryAssets { get; set; }
    public bool ShowCharacterAppearances { get; set; }
    public bool ShowWarnings { get; set; }
}
