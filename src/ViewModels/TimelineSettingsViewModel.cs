/*
 * Holds the timeline's display switches for one project, the IDs of the chosen metric types and
 * the full list of metric options to choose from.
 */
using PlotLine.Models;

namespace PlotLine.ViewModels;

public sealed class TimelineSettingsViewModel
{
    public int ProjectID { get; set; }
    public bool ShowSceneCards { get; set; }
    public bool ShowMetricShape { get; set; }
    public bool ShowPlotLines { get; set; }
    public bool ShowStoryAssets { get; set; }
    public bool ShowCharacterAppearances { get; set; }
    public bool ShowWarnings { get; set; }
    /// <summary>
    /// This is a mutable list rather than a read-only one, so posted IDs can be added to it, and it
    /// starts empty.
    /// </summary>
    public List<int> SelectedMetricTypeIDs { get; set; } = new();
    public IReadOnlyList<TimelineMetricSettingOptionViewModel> MetricOptions { get; set; } = Array.Empty<TimelineMetricSettingOptionViewModel>();
}
