/*
 * Declares async timeline operations: building a view from a filter, reading and saving settings,
 * saving, loading and archiving presets, and applying drag-and-drop edits to scenes, characters,
 * assets and locations.
 */
using PlotLine.ViewModels;
using PlotLine.Models;

namespace PlotLine.Services;

public interface ITimelineService
{
    Task<TimelineViewModel> GetAsync(TimelineFilterViewModel filter);

    Task<TimelineSettingsViewModel> GetSettingsAsync(int projectId);

    Task SaveSettingsAsync(TimelineSettingsViewModel model);

    Task<int> SavePresetAsync(TimelinePresetSaveViewModel model);
    Task<TimelineViewPreset?> GetPresetAsync(int timelineViewPresetId);
    Task ArchivePresetAsync(int timelineViewPresetId);
    /// <summary>
    /// Only the scene drop returns a continuity summary, while the other drop handlers return a
    /// bare Task.
    /// </summary>
    Task<ContinuityValidationSummary> MoveSceneByDropAsync(TimelineSceneDropMoveViewModel model);
    Task AddCharacterByDropAsync(TimelineSceneCharacterDropViewModel model);
    Task AddAssetEventByDropAsync(TimelineAssetEventDropViewModel model);
    Task AddAssetDependencyByDropAsync(TimelineAssetDependencyDropViewModel model);
    Task AddLocationRelationshipByDropAsync(TimelineLocationRelationshipDropViewModel model);
}
