/*
 * Declares async scene operations: loading edit models by chapter or scene id, saving, archiving,
 * reordering, cross-chapter moves, and adding or deleting dependencies.
 */
using PlotLine.Models;
using PlotLine.ViewModels;

namespace PlotLine.Services;

public interface ISceneService
{
    Task<SceneEditViewModel?> GetCreateAsync(int chapterId);

    Task<SceneEditViewModel?> GetEditAsync(int sceneId);

    Task<int> SaveAsync(SceneEditViewModel model);
    Task ArchiveAsync(int sceneId);
    Task MoveAsync(int sceneId, string direction);
    /// <summary>
    /// The position here and the direction in the simpler move are plain strings, and the
    /// implementation decides which values they accept.
    /// </summary>
    Task MoveRelativeAsync(int sceneId, int anchorSceneId, string position);
    Task<SceneMovePreviewViewModel?> GetMovePreviewAsync(SceneMoveRequestViewModel request);
    Task<ContinuityValidationSummary> MoveToChapterAsync(SceneMoveRequestViewModel request);
    Task RenumberChapterAsync(int chapterId);
    Task<int> AddDependencyAsync(SceneDependencyCreateViewModel model);
    Task DeleteDependencyAsync(int sceneDependencyId);
}
