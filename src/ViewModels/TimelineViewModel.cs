/*
 * Gathers everything the timeline page draws for one project: the books with their chapters and
 * scenes, the lanes and per-scene counts, the settings and current filter, the saved presets and a
 * select list for each dropdown. Every collection defaults to an empty list through a collection
 * expression, so a partly filled model still renders without null checks. BookTimelineViewModel
 * and ChapterTimelineViewModel nest the hierarchy, with a book holding its chapters and a chapter
 * holding its scenes, so the page walks Books, then Chapters, then Scenes.
 */
using Microsoft.AspNetCore.Mvc.Rendering;
using PlotLine.Models;

namespace PlotLine.ViewModels;

public sealed class TimelineViewModel
{
    public Project Project { get; set; } = new();
    /// <summary>
    /// Both selections are nullable, and null means no book or scene is picked, which is kept apart
    /// from an ID of 0.
    /// </summary>
    public int? SelectedBookID { get; set; }
    public int? SelectedSceneID { get; set; }
    public TimelineFilterViewModel Filter { get; set; } = new();
    public ProjectTimelineSettings Settings { get; set; } = new();
    public IReadOnlyList<BookTimelineViewModel> Books { get; set; } = [];
    public IReadOnlyList<ScenePurposeLabel> PurposeLabels { get; set; } = [];
    public IReadOnlyList<SceneMetricType> MetricTypes { get; set; } = [];
    public IReadOnlyList<TimelineMetricPoint> MetricPoints { get; set; } = [];
    public IReadOnlyList<PlotLineLaneViewModel> PlotLineLanes { get; set; } = [];
    public IReadOnlyList<AssetLaneViewModel> AssetLanes { get; set; } = [];
    public IReadOnlyList<CharacterLaneViewModel> CharacterLanes { get; set; } = [];
    public IReadOnlyList<SceneWarningCount> WarningCounts { get; set; } = [];
    public IReadOnlyList<SceneDependencyCount> DependencyCounts { get; set; } = [];
    public IReadOnlyList<LocationRelationship> LocationRelationships { get; set; } = [];
    public IReadOnlyList<TimelineViewPreset> Presets { get; set; } = [];

    /// <summary>
    /// The scene editor's model for the selected scene, with the return fields set so that its
    /// forms come back to the timeline; null when no scene is selected.
    /// </summary>
    public SceneEditViewModel? SelectedScene { get; set; }

    /// <summary>
    /// Option lists for the page's dropdowns, built ahead of time as SelectListItem values so that
    /// a view can hand them straight to a select helper. Each list starts empty.
    /// </summary>
    public IReadOnlyList<SelectListItem> BookOptions { get; set; } = [];
    public IReadOnlyList<SelectListItem> ChapterOptions { get; set; } = [];
    public IReadOnlyList<SelectListItem> SceneOptions { get; set; } = [];
    public IReadOnlyList<SelectListItem> PlotLineOptions { get; set; } = [];
    public IReadOnlyList<SelectListItem> PlotThreadOptions { get; set; } = [];
    public IReadOnlyList<SelectListItem> StoryAssetOptions { get; set; } = [];
    public IReadOnlyList<SelectListItem> CharacterOptions { get; set; } = [];
    public IReadOnlyList<SelectListItem> LocationOptions { get; set; } = [];
    public IReadOnlyList<SelectListItem> WarningSeverityOptions { get; set; } = [];
    public IReadOnlyList<SelectListItem> WarningTypeOptions { get; set; } = [];
    public IReadOnlyList<SelectListItem> RevisionStatusOptions { get; set; } = [];
    public IReadOnlyList<SelectListItem> ScenePurposeOptions { get; set; } = [];
    public IReadOnlyList<SelectListItem> CharacterRoleOptions { get; set; } = [];
    public IReadOnlyList<SelectListItem> PresenceTypeOptions { get; set; } = [];
    public IReadOnlyList<SelectListItem> LocationRelationshipTypeOptions { get; set; } = [];
    public IReadOnlyList<SelectListItem> AssetEventTypeOptions { get; set; } = [];
    public IReadOnlyList<SelectListItem> AssetStateOptions { get; set; } = [];

    // Read only by the page's unused date helpers (Views_Timeline_Index.DateHelpers.cs); nothing fills them.
    public int BaseYear { get; set; }
    public int BaseDayInYear { get; set; }
    public int BaseDay { get; set; }
    public int MaxDayDifferenceFromToday { get; set; }
    public IEnumerable<ChatDate> ChatDates { get; set; } = [];
}

/// <summary>
/// One book paired with its chapters. The Book defaults to a new empty object rather than null.
/// </summary>
public sealed class BookTimelineViewModel
{
    public Book Book { get; set; } = new();
    public IReadOnlyList<ChapterTimelineViewModel> Chapters { get; set; } = [];
}

/// <summary>
/// One chapter paired with the scenes listed under it. The Chapter likewise defaults to a new empty
/// object.
/// </summary>
public sealed class ChapterTimelineViewModel
{
    public Chapter Chapter { get; set; } = new();
    public IReadOnlyList<Scene> Scenes { get; set; } = [];
}

/// <summary>
/// The types that the page's unused date helpers name.
/// </summary>
public sealed class ChatDate
{
    public int DayDifference { get; set; }
}

public sealed class DangerMonthInfo
{
}
