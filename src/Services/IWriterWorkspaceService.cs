/*
 * Declares async writer-workspace operations: loading a dashboard and a chapter workflow, saving
 * chapter goals and scene workflow, and save-and-delete pairs for scene notes, checklist items and
 * attachments.
 */
using PlotLine.ViewModels;

namespace PlotLine.Services;

public interface IWriterWorkspaceService
{
    /// <summary>
    /// The project id defaults to null, so callers may omit it.
    /// </summary>
    Task<WriterDashboardViewModel> GetDashboardAsync(int? projectId = null);

    Task<ChapterWorkflowViewModel?> GetChapterWorkflowAsync(int chapterId);

    Task SaveChapterGoalAsync(ChapterGoalEditViewModel model);

    Task SaveSceneWorkflowAsync(SceneWorkflowEditViewModel model);

    Task<int> SaveNoteAsync(SceneNoteEditViewModel model);
    Task DeleteNoteAsync(int sceneNoteId);
    Task<int> SaveChecklistItemAsync(SceneChecklistItemEditViewModel model);
    Task DeleteChecklistItemAsync(int sceneChecklistItemId);
    Task<int> SaveAttachmentAsync(SceneAttachmentEditViewModel model);
    Task DeleteAttachmentAsync(int sceneAttachmentId);
}
