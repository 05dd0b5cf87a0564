/*
 * Groups fifteen separate analytics lists into one object, each exposed as an init-only read-only
 * list that is set once in an object initializer and then only read. Every list starts as an empty
 * array, so a section its builder leaves out reads as zero items rather than null.
 */
using System.Collections.Generic;
using PlotLine.Models;
using Dapper;

namespace PlotLine.Data;

/// <summary>
/// The class only carries data: it orders, filters and validates nothing, so each list holds just
/// the rows it was given.
/// </summary>
public sealed class AnalyticsData
{
    /// <summary>
    /// Array.Empty returns one cached instance per element type, so these defaults allocate nothing
    /// and all unset lists of one type share that instance.
    /// </summary>
    public IReadOnlyList<AnalyticsMetricPoint> MetricPoints { get; init; } = System.Array.Empty<AnalyticsMetricPoint>();
    public IReadOnlyList<AnalyticsRevisionSummary> RevisionSummary { get; init; } = System.Array.Empty<AnalyticsRevisionSummary>();
    public IReadOnlyList<AnalyticsRevisionScene> RevisionAttentionScenes { get; init; } = System.Array.Empty<AnalyticsRevisionScene>();
    public IReadOnlyList<AnalyticsPurposeSummary> PurposeSummary { get; init; } = System.Array.Empty<AnalyticsPurposeSummary>();
    public IReadOnlyList<AnalyticsSceneGap> SceneGaps { get; init; } = System.Array.Empty<AnalyticsSceneGap>();
    public IReadOnlyList<AnalyticsThreadHealth> ThreadHealth { get; init; } = System.Array.Empty<AnalyticsThreadHealth>();
    public IReadOnlyList<AnalyticsAssetHealth> AssetHealth { get; init; } = System.Array.Empty<AnalyticsAssetHealth>();
    public IReadOnlyList<AnalyticsWarningSeverityCount> WarningSeverityCounts { get; init; } = System.Array.Empty<AnalyticsWarningSeverityCount>();
    public IReadOnlyList<AnalyticsWarningTypeCount> WarningTypeCounts { get; init; } = System.Array.Empty<AnalyticsWarningTypeCount>();
    public IReadOnlyList<AnalyticsWarningHotspot> WarningHotspots { get; init; } = System.Array.Empty<AnalyticsWarningHotspot>();
    public IReadOnlyList<AnalyticsPovSummary> PovSummary { get; init; } = System.Array.Empty<AnalyticsPovSummary>();
    public IReadOnlyList<AnalyticsMultiPovChapter> MultiPovChapters { get; init; } = System.Array.Empty<AnalyticsMultiPovChapter>();
    public IReadOnlyList<AnalyticsCharacterAppearance> CharacterAppearances { get; init; } = System.Array.Empty<AnalyticsCharacterAppearance>();
    public IReadOnlyList<AnalyticsBusyScene> BusyScenes { get; init; } = System.Array.Empty<AnalyticsBusyScene>();
    public IReadOnlyList<AnalyticsLocationUsage> LocationUsage { get; init; } = System.Array.Empty<AnalyticsLocationUsage>();
}
