/*
 * Bundles a project with its books, chapters, scenes, purpose labels, metric types, metric points,
 * plot lines and thread events in one init-only object; each list defaults to an empty array, so
 * unset sections read as empty.
 */
using System;
using System.Collections.Generic;

namespace PlotLine.Data;

public sealed class TimelineData
{
    /// <summary>
    /// Project has no real default: null! only silences the nullability warning, so whoever builds
    /// the object must set it.
    /// </summary>
    public PlotLine.Models.Project Project { get; init; } = null!;
    public IReadOnlyList<PlotLine.Models.Book> Books { get; init; } = Array.Empty<PlotLine.Models.Book>();
    public IReadOnlyList<PlotLine.Models.Chapter> Chapters { get; init; } = Array.Empty<PlotLine.Models.Chapter>();
    public IReadOnlyList<PlotLine.Models.Scene> Scenes { get; init; } = Array.Empty<PlotLine.Models.Scene>();
    public IReadOnlyList<PlotLine.Models.ScenePurposeLabel> PurposeLabels { get; init; } = Array.Empty<PlotLine.Models.ScenePurposeLabel>();
    public IReadOnlyList<PlotLine.Models.SceneMetricType> MetricTypes { get; init; } = Array.Empty<PlotLine.Models.SceneMetricType>();
    public IReadOnlyList<PlotLine.Models.TimelineMetricPoint> MetricPoints { get; init; } = Array.Empty<PlotLine.Models.TimelineMetricPoint>();
    public IReadOnlyList<PlotLine.Models.PlotLineItem> PlotLines { get; init; } = Array.Empty<PlotLine.Models.PlotLineItem>();
    public IReadOnlyList<PlotLine.Models.ThreadEvent> ThreadEvents { get; init; } = Array.Empty<PlotLine.Models.ThreadEvent>();
}
