using PlotLine.Data;
using PlotLine.Models;
using PlotLine.ViewModels;

namespace PlotLine.Services;

/// <summary>
/// The scene editor and scene moves. The methods are completed with the Scenes work.
/// </summary>
public sealed class SceneService(
    ISceneRepository scenes,
    IChapterRepository chapters,
    IBookRepository books,
    IProjectRepository projects,
    ILookupRepository lookups,
    ISceneMetricTypeRepository metricTypes,
    IPlotRepository plots,
    IAssetRepository assets,
    ICharacterRepository characters,
    ILocationRepository locations,
    IWarningRepository warnings,
    ISceneDependencyRepository dependencies,
    IWriterWorkspaceRepository writerWorkspace,
    IContinuityValidationService continuity) : ISceneService
{
    public Task<SceneEditViewModel?> GetCreateAsync(int chapterId) => throw new NotImplementedException();
    public Task<SceneEditViewModel?> GetEditAsync(int sceneId) => throw new NotImplementedException();
    public Task<int> SaveAsync(SceneEditViewModel model) => throw new NotImplementedException();
    public Task ArchiveAsync(int sceneId) => throw new NotImplementedException();
    public Task MoveAsync(int sceneId, string direction) => throw new NotImplementedException();
    public Task MoveRelativeAsync(int sceneId, int anchorSceneId, string position) => throw new NotImplementedException();
    public Task<SceneMovePreviewViewModel?> GetMovePreviewAsync(SceneMoveRequestViewModel request) => throw new NotImplementedException();
    public Task<ContinuityValidationSummary> MoveToChapterAsync(SceneMoveRequestViewModel request) => throw new NotImplementedException();
    public Task RenumberChapterAsync(int chapterId) => throw new NotImplementedException();
    public Task<int> AddDependencyAsync(SceneDependencyCreateViewModel model) => throw new NotImplementedException();
    public Task DeleteDependencyAsync(int sceneDependencyId) => throw new NotImplementedException();
}
