/*
 * Declares async data access for a writer's workspace: note and attachment type lookups, the scene
 * workflow, notes, checklist items and attachments, plus chapter goals, chapter workflow rows and
 * dashboard scenes and reminders.
 */
using PlotLine.Models;

namespace PlotLine.Data;

public interface IWriterWorkspaceRepository
{
    Task<IReadOnlyList<SceneNoteType>> ListNoteTypesAsync();
    Task<IReadOnlyList<SceneAttachmentType>> ListAttachmentTypesAsync();

    /// <summary>
    /// The workflow getter here and the chapter goal getter return non-nullable objects.
    /// </summary>
    Task<SceneWorkflow> GetWorkflowAsync(int sceneId);
    Task SaveWorkflowAsync(SceneWorkflow workflow);

    Task<IReadOnlyList<SceneNote>> ListNotesAsync(int sceneId);
    /// <summary>
    /// Notes, checklist items and attachments are saved through methods that return an int, while
    /// the workflow and chapter goal saves return no value.
    /// </summary>
    Task<int> SaveNoteAsync(SceneNote note);
    Task DeleteNoteAsync(int sceneNoteId);

    Task<IReadOnlyList<SceneChecklistItem>> ListChecklistItemsAsync(int sceneId);
    Task<int> SaveChecklistItemAsync(SceneChecklistItem item);
    Task DeleteChecklistItemAsync(int sceneChecklistItemId);

    Task<IReadOnlyList<SceneAttachment>> ListAttachmentsAsync(int sceneId);
    Task<int> SaveAttachmentAsync(SceneAttachment attachment);
    Task DeleteAttachmentAsync(int sceneAttachmentId);

    Task<ChapterGoal> GetChapterGoalAsync(int chapterId);
    Task SaveChapterGoalAsync(ChapterGoal goal);
    Task<IReadOnlyList<ChapterWorkflowScene>> GetChapterWorkflowAsync(int chapterId);

    /// <summary>
    /// The project id and queue are both nullable, so the dashboard can be requested without naming
    /// either one.
    /// </summary>
    Task<IReadOnlyList<WriterDashboardScene>> GetWriterDashboardScenesAsync(int? projectId, string? queue);
    Task<IReadOnlyList<StoryBibleAttentionItem>> GetWriterDashboardRemindersAsync(int? projectId);
}
