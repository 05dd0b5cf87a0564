/*
 * Carries the state of the analytics page: the project, an optional book and chapter and scene
 * range, book choices for a dropdown, and one read-only list per report section, from revision and
 * purpose summaries through warnings, point of view, characters, locations and pacing notes. Every
 * list starts as an empty collection, so an unset section enumerates as empty rather than null.
 * Two small companion types hold a named series of metric points and a single pacing review note.
 */
using Microsoft.AspNetCore.Mvc.Rendering;
using PlotLine.Models;

namespace PlotLine.ViewModels;

public sealed class AnalyticsViewModel
{
    public Project Project { get; set; } = new();

    public int? BookID { get; set; }

    /// <summary>
    /// Decimal rather than int, so a range bound can hold a fractional number such as 2.5. Null
    /// means no bound was given.
    /// </summary>
    public decimal? StartChapterNumber { get; set; }

    public decimal? EndChapterNumber { get; set; }

    public decimal? StartSceneNumber { get; set; }

    public decimal? EndSceneNumber { get; set; }

    public IReadOnlyList<SelectListItem> BookOptions { get; set; } = [];

    public IReadOnlyList<AnalyticsMetricGraphViewModel> MetricGraphs { get; set; } = [];

    public IReadOnlyList<AnalyticsRevisionSummary> RevisionSummary { get; set; } = [];

    public IReadOnlyList<AnalyticsRevisionScene> RevisionAttentionScenes { get; set; } = [];

    public IReadOnlyList<AnalyticsPurposeSummary> PurposeSummary { get; set; } = [];

    public IReadOnlyList<AnalyticsSceneGap> SceneGaps { get; set; } = [];

    public IReadOnlyList<AnalyticsThreadHealth> ThreadHealth { get; set; } = [];

    public IReadOnlyList<AnalyticsAssetHealth> AssetHealth { get; set; } = [];

    public IReadOnlyList<AnalyticsWarningSeverityCount> WarningSeverityCounts { get; set; } = [];

    public IReadOnlyList<AnalyticsWarningTypeCount> WarningTypeCounts { get; set; } = [];

    public IReadOnlyList<AnalyticsWarningHotspot> WarningHotspots { get; set; } = [];

    public IReadOnlyList<AnalyticsPovSummary> PovSummary { get; set; } = [];

    public IReadOnlyList<AnalyticsMultiPovChapter> MultiPovChapters { get; set; } = [];

    public IReadOnlyList<AnalyticsCharacterAppearance> CharacterAppearances { get; set; } = [];

    public IReadOnlyList<AnalyticsBusyScene> BusyScenes { get; set; } = [];

    public IReadOnlyList<AnalyticsLocationUsage> LocationUsage { get; set; } = [];

    public IReadOnlyList<AnalyticsReviewNote> PacingReviewNotes { get; set; } = [];
}

/// <summary>
/// The points plotted for one named metric.
/// </summary>
public sealed class AnalyticsMetricGraphViewModel
{
    public string MetricName { get; set; } = string.Empty;

    public IReadOnlyList<AnalyticsMetricPoint> Points { get; set; } = [];
}

public sealed class AnalyticsReviewNote
{
    /// <summary>
    /// Nullable, so a note may carry no scene ID. The span it covers is kept as text in SceneRange.
    /// </summary>
    public int? SceneID { get; set; }

    public string MetricName { get; set; } = string.Empty;

    public string SceneRange { get; set; } = string.Empty;

    public string ValuePattern { get; set; } = string.Empty;

    public string ReviewNote { get; set; } = string.Empty;
}
