using PlotLine.Data;
using PlotLine.Models;
using PlotLine.ViewModels;

namespace PlotLine.Services;

/// <summary>
/// The project timeline, its settings, presets and drop actions. The methods are completed with
/// the Timeline work.
/// </summary>
public sealed class TimelineService(
    ITimelineRepository timeline,
    ITimelinePresetRepository presets,
    ITimelineSettingsRepository settings,
    ISceneService scenes,
    ICharacterService characters,
    IAssetService assets,
    ILocationService locations,
    IContinuityValidationService continuity) : ITimelineService
{
    public Task<TimelineViewModel> GetAsync(TimelineFilterViewModel filter) => throw new NotImplementedException();
    public Task<TimelineSettingsViewModel> GetSettingsAsync(int projectId) => throw new NotImplementedException();
    public Task SaveSettingsAsync(TimelineSettingsViewModel model) => throw new NotImplementedException();
    public Task<int> SavePresetAsync(TimelinePresetSaveViewModel model) => throw new NotImplementedException();
    public Task<TimelineViewPreset?> GetPresetAsync(int timelineViewPresetId) => throw new NotImplementedException();
    public Task ArchivePresetAsync(int timelineViewPresetId) => throw new NotImplementedException();
    public Task<ContinuityValidationSummary> MoveSceneByDropAsync(TimelineSceneDropMoveViewModel model) => throw new NotImplementedException();
    public Task AddCharacterByDropAsync(TimelineSceneCharacterDropViewModel model) => throw new NotImplementedException();
    public Task AddAssetEventByDropAsync(TimelineAssetEventDropViewModel model) => throw new NotImplementedException();
    public Task AddAssetDependencyByDropAsync(TimelineAssetDependencyDropViewModel model) => throw new NotImplementedException();
    public Task AddLocationRelationshipByDropAsync(TimelineLocationRelationshipDropViewModel model) => throw new NotImplementedException();
}
