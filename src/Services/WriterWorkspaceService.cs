/*
 * Builds writer-facing view models and copies edit view models into data models saved through the
 * workspace repository. The dashboard loads every project for the selector, then four scene queues
 * and the reminders, each filtered by the optional project id. The chapter workflow resolves the
 * chapter, then its book, then its project, and returns null if any link is missing. Save and
 * delete methods copy fields one for one and hand the result to the repository, returning its task
 * without awaiting it.
 */
using Microsoft.AspNetCore.Mvc.Rendering;
using PlotLine.Data;
using PlotLine.Models;
using PlotLine.ViewModels;

namespace PlotLine.Services;

public sealed class WriterWorkspaceService : IWriterWorkspaceService
{
    private readonly IProjectRepository projects;
    private readonly IBookRepository books;
    private readonly IChapterRepository chapters;
    private readonly IWriterWorkspaceRepository writerWorkspace;

    public WriterWorkspaceService(
        IProjectRepository projects,
        IBookRepository books,
        IChapterRepository chapters,
        IWriterWorkspaceRepository writerWorkspace)
    {
        this.projects = projects;
        this.books = books;
        this.chapters = chapters;
        this.writerWorkspace = writerWorkspace;
    }

    /// <summary>
    /// A null projectId goes to the repository unchanged and leaves no project selected in the
    /// list. The four queues and the reminders are fetched one after another, and each queue is
    /// picked by the string key passed with it.
    /// </summary>
    public async Task<WriterDashboardViewModel> GetDashboardAsync(int? projectId)
    {
        IReadOnlyList<Project> projectRows =
            await projects.ListAsync();

        return new WriterDashboardViewModel
        {
            ProjectID =
                projectId,

            ProjectOptions =
                projectRows
                .Select(
                    x =>
                        new SelectListItem(
                            x.ProjectName,
                            x.ProjectID.ToString(),
                            x.ProjectID == projectId))
                .ToList(),

            ContinueWriting =
                await writerWorkspace.GetWriterDashboardScenesAsync(
                    projectId,
                    "ContinueWriting"),

            NeedsAttention =
                await writerWorkspace.GetWriterDashboardScenesAsync(
                    projectId,
                    "NeedsAttention"),

            RevisionQueue =
                await writerWorkspace.GetWriterDashboardScenesAsync(
                    projectId,
                    "RevisionQueue"),

            PolishingQueue =
                await writerWorkspace.GetWriterDashboardScenesAsync(
                    projectId,
                    "PolishingQueue"),

            StoryHealthReminders =
                await writerWorkspace.GetWriterDashboardRemindersAsync(
                    projectId)
        };
    }

    /// <summary>
    /// Each lookup runs only if the one before it found a row, so a missing chapter costs one query
    /// and skips the book and project lookups.
    /// </summary>
    public async Task<ChapterWorkflowViewModel?> GetChapterWorkflowAsync(
        int chapterId)
    {
        Chapter? chapter =
            await chapters.GetAsync(chapterId);

        Book? book =
            chapter == null
            ? null
            : await books.GetAsync(chapter.BookID);

        Project? project =
            book == null
            ? null
            : await projects.GetAsync(book.ProjectID);

        // A chapter whose book or project cannot be found is treated like a missing chapter, and
        // the caller gets null.
        if (chapter == null || book == null || project == null)
        {
            return null;
        }

        // A chapter with no goal yet still gets a view model, with the Goal's fields left null.
        ChapterGoal? goal =
            await writerWorkspace.GetChapterGoalAsync(
                chapterId);

        // The scene rows come from a separate repository call, so the view model carries both the
        // goal and the scenes.
        IReadOnlyList<ChapterWorkflowScene> workflow =
            await writerWorkspace.GetChapterWorkflowAsync(
                chapterId);

        return new ChapterWorkflowViewModel
        {
            Project =
                project,

            Book =
                book,

            Chapter =
                chapter,

            Goal =
                goal,

            Scenes =
                workflow
        };
    }

    /// <summary>
    /// Returns the repository's task directly, so the caller awaits the save itself; nothing is
    /// checked or changed before the fields are copied.
    /// </summary>
    public Task SaveChapterGoalAsync(
        ChapterGoalEditViewModel model)
    {
        ChapterGoal goal =
            new ()
        {
            ChapterID =
                model.ChapterID,

            GoalSummary =
                model.GoalSummary,

            EmotionalGoal =
                model.EmotionalGoal,

            ReaderTakeaway =
                model.ReaderTakeaway,

            MustInclude =
                model.MustInclude,

            RisksOrConcerns =
                model.RisksOrConcerns
        };

        return writerWorkspace.SaveChapterGoalAsync(goal);
    }

    public Task SaveSceneWorkflowAsync(
        SceneWorkflowEditViewModel model)
    {
        // Every workflow field, including blocked state, priority, dates and word counts, is
        // copied as given, so the repository receives the full set in one call.
        SceneWorkflow workflow =
            new ()
        {
            SceneID =
                model.SceneID,

            DraftStatus =
                model.DraftStatus,

            EstimatedWordCount =
                model.EstimatedWordCount,

            ActualWordCount =
                model.ActualWordCount,

            DraftedDate =
                model.DraftedDate,

            LastWorkedOn =
                model.LastWorkedOn,

            ReadyForDraft =
                model.ReadyForDraft,

            ReadyForRevision =
                model.ReadyForRevision,

            ReadyForPolish =
                model.ReadyForPolish,

            IsBlocked =
                model.IsBlocked,

            BlockedReason =
                model.BlockedReason,

            Priority =
                model.Priority
        };

        return writerWorkspace.SaveWorkflowAsync(workflow);
    }

    /// <summary>
    /// The integer from the repository is passed back unchanged to the caller.
    /// </summary>
    public Task<int> SaveNoteAsync(
        SceneNoteEditViewModel model)
    {
        // The note id comes from the model, so new and existing notes reach the repository through
        // this same call.
        SceneNote note =
            new ()
        {
            SceneNoteID =
                model.SceneNoteID,

            SceneID =
                model.SceneID,

            SceneNoteTypeID =
                model.SceneNoteTypeID,

            NoteTitle =
                model.NoteTitle,

            NoteText =
                model.NoteText,

            SortOrder =
                model.SortOrder,

            IsPinned =
                model.IsPinned,

            IsResolved =
                model.IsResolved
        };

        return writerWorkspace.SaveNoteAsync(note);
    }

    /// <summary>
    /// Deletes by id alone; no check against the owning scene is made here.
    /// </summary>
    public Task DeleteNoteAsync(
        int sceneNoteId)
        => writerWorkspace.DeleteNoteAsync(
            sceneNoteId);

    public Task<int> SaveChecklistItemAsync(
        SceneChecklistItemEditViewModel model)
    {
        SceneChecklistItem item =
            new ()
        {
            SceneChecklistItemID =
                model.SceneChecklistItemID,

            SceneID =
                model.SceneID,

            ItemText =
                model.ItemText,

            IsCompleted =
                model.IsCompleted,

            SortOrder =
                model.SortOrder
        };

        return writerWorkspace
            .SaveChecklistItemAsync(
                item);
    }

    public Task DeleteChecklistItemAsync(
        int sceneChecklistItemId)
        => writerWorkspace
            .DeleteChecklistItemAsync(
                sceneChecklistItemId);

    /// <summary>
    /// The file path and the external URL are both copied as given, so an attachment can carry
    /// either one, both or neither.
    /// </summary>
    public Task<int> SaveAttachmentAsync(
        SceneAttachmentEditViewModel model)
    {
        SceneAttachment attachment =
            new ()
        {
            SceneAttachmentID =
                model.SceneAttachmentID,

            SceneID =
                model.SceneID,

            SceneAttachmentTypeID =
                model.SceneAttachmentTypeID,

            Title =
                model.Title,

            FilePath =
                model.FilePath,

            ExternalUrl =
                model.ExternalUrl,

            Notes =
                model.Notes
        };

        return writerWorkspace
            .SaveAttachmentAsync(
                attachment);
    }

    public Task DeleteAttachmentAsync(
        int sceneAttachmentId)
        => writerWorkspace
            .DeleteAttachmentAsync(
                sceneAttachmentId);
}
