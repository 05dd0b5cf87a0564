using PlotLine.Models;

namespace PlotLine.Data;

/// <summary>
/// Storage for scenes, their purposes and metric values, and their order within and across
/// chapters.
/// </summary>
public interface ISceneRepository
{
    Task<IReadOnlyList<Scene>> ListByChapterAsync(int chapterId);
    Task<Scene?> GetAsync(int sceneId);
    Task<int> SaveAsync(Scene scene);
    /// <summary>
    /// Takes the scene's purpose ids as one set, so callers pass every id the scene should have.
    /// </summary>
    Task SavePurposesAsync(int sceneId, IEnumerable<int> purposeIds);
    Task SaveMetricValuesAsync(int sceneId, IEnumerable<SceneMetricValue> metricValues);
    /// <summary>
    /// The project's active metric types, in their order: one input each on the scene form.
    /// </summary>
    Task<IReadOnlyList<SceneMetricType>> ListMetricTypesAsync(int projectId);
    Task ArchiveAsync(int sceneId);
    Task MoveAsync(int sceneId, string direction);

    Task<IReadOnlyList<ChapterOption>> ListChapterOptionsAsync(int projectId);
    /// <summary>
    /// Preview of a cross-chapter move, with the same target and position as the move itself; null
    /// when nothing can be previewed.
    /// </summary>
    Task<SceneMovePreview?> GetMovePreviewAsync(int sceneId, int targetChapterId, string? position);
    /// <summary>
    /// Renumber asks for the scene numbers in the affected chapters to be rewritten after the move.
    /// </summary>
    Task MoveToChapterAsync(int sceneId, int targetChapterId, string? position, bool renumber);
    Task MoveRelativeAsync(int sceneId, int anchorSceneId, string position);
    Task RenumberChapterAsync(int chapterId);
}
