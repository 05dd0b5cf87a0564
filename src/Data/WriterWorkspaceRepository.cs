/*
 * Reads and writes the writing workspace for scenes and chapters: workflow state, notes, checklist
 * items, attachments, chapter goals and the writer dashboard. Each method opens its own connection
 * and makes one stored-procedure call, so no state is shared between calls. The save methods send
 * the model's fields as named parameters, and the note, checklist and attachment saves read back a
 * single integer.
 */
using PlotLine.Models;
using Dapper;
using System.Data;
namespace PlotLine.Data;
public sealed class WriterWorkspaceRepository(ISqlConnectionFactory connectionFactory) : IWriterWorkspaceRepository
{
	public async Task<IReadOnlyList<SceneNoteType>> ListNoteTypesAsync(){using var connection=connectionFactory.CreateConnection();var rows=await connection.QueryAsync<SceneNoteType>("dbo.SceneNoteType_List",commandType:CommandType.StoredProcedure);return rows.ToList();}
	public async Task<IReadOnlyList<SceneAttachmentType>> ListAttachmentTypesAsync(){using var connection=connectionFactory.CreateConnection();var rows=await connection.QueryAsync<SceneAttachmentType>("dbo.SceneAttachmentType_List",commandType:CommandType.StoredProcedure);return rows.ToList();}
	/// <summary>
	/// QuerySingleAsync throws when the procedure returns no row or more than one, so callers get
	/// an exception unless a row comes back even for a scene with no stored workflow.
	/// </summary>
	public async Task<SceneWorkflow> GetWorkflowAsync(int sceneId){using var connection=connectionFactory.CreateConnection();return await connection.QuerySingleAsync<SceneWorkflow>("dbo.SceneWorkflow_Get",new{SceneID=sceneId},commandType:CommandType.StoredProcedure);}
	/// <summary>
	/// Parameter names are taken from the property names in the anonymous object, so renaming a
	/// SceneWorkflow property renames the parameter sent to SceneWorkflow_Save. Nothing is read
	/// back, so the caller keeps its own copy of the values.
	/// </summary>
	public async Task SaveWorkflowAsync(SceneWorkflow workflow){using var connection=connectionFactory.CreateConnection();await connection.ExecuteAsync("dbo.SceneWorkflow_Save",new{workflow.SceneID,workflow.DraftStatus,workflow.EstimatedWordCount,workflow.ActualWordCount,workflow.DraftedDate,workflow.LastWorkedOn,workflow.ReadyForDraft,workflow.ReadyForRevision,workflow.ReadyForPolish,workflow.IsBlocked,workflow.BlockedReason,workflow.Priority},commandType:CommandType.StoredProcedure);}
	public async Task<IReadOnlyList<SceneNote>> ListNotesAsync(int sceneId){using var connection=connectionFactory.CreateConnection();var rows=await connection.QueryAsync<SceneNote>("dbo.SceneNote_ListByScene",new{SceneID=sceneId},commandType:CommandType.StoredProcedure);return rows.ToList();}
	/// <summary>
	/// The ID is sent along with the other fields, and the procedure's single integer result is
	/// returned; QuerySingleAsync throws if that result has no row or several.
	/// </summary>
	public async Task<int> SaveNoteAsync(SceneNote note){using var connection=connectionFactory.CreateConnection();return await connection.QuerySingleAsync<int>("dbo.SceneNote_Save",new{note.SceneNoteID,note.SceneID,note.SceneNoteTypeID,note.NoteTitle,note.NoteText,note.SortOrder,note.IsPinned,note.IsResolved},commandType:CommandType.StoredProcedure);}
	/// <summary>
	/// Deletes by id only. The affected-row count from ExecuteAsync is discarded, so an id that
	/// does not exist raises no error here.
	/// </summary>
	public async Task DeleteNoteAsync(int sceneNoteId){using var connection=connectionFactory.CreateConnection();await connection.ExecuteAsync("dbo.SceneNote_Delete",new{SceneNoteID=sceneNoteId},commandType:CommandType.StoredProcedure);}
	public async Task<IReadOnlyList<SceneChecklistItem>> ListChecklistItemsAsync(int sceneId){using var connection=connectionFactory.CreateConnection();var rows=await connection.QueryAsync<SceneChecklistItem>("dbo.SceneChecklist_ListByScene",new{SceneID=sceneId},commandType:CommandType.StoredProcedure);return rows.ToList();}
	/// <summary>
	/// Follows the same pattern as SaveNoteAsync: the completion flag and sort order are written as
	/// given, and the returned integer is passed back.
	/// </summary>
	public async Task<int> SaveChecklistItemAsync(SceneChecklistItem item){using var connection=connectionFactory.CreateConnection();return await connection.QuerySingleAsync<int>("dbo.SceneChecklist_Save",new{item.SceneChecklistItemID,item.SceneID,item.ItemText,item.IsCompleted,item.SortOrder},commandType:CommandType.StoredProcedure);}
	public async Task DeleteChecklistItemAsync(int sceneChecklistItemId){using var connection=connectionFactory.CreateConnection();await connection.ExecuteAsync("dbo.SceneChecklist_Delete",new{SceneChecklistItemID=sceneChecklistItemId},commandType:CommandType.StoredProcedure);}
	public async Task<IReadOnlyList<SceneAttachment>> ListAttachmentsAsync(int sceneId){using var connection=connectionFactory.CreateConnection();var rows=await connection.QueryAsync<SceneAttachment>("dbo.SceneAttachment_ListByScene",new{SceneID=sceneId},commandType:CommandType.StoredProcedure);return rows.ToList();}
	/// <summary>
	/// FilePath and ExternalUrl are both sent; the procedure decides which one applies when both or
	/// neither are set.
	/// </summary>
	public async Task<int> SaveAttachmentAsync(SceneAttachment attachment){using var connection=connectionFactory.CreateConnection();return await connection.QuerySingleAsync<int>("dbo.SceneAttachment_Save",new{attachment.SceneAttachmentID,attachment.SceneID,attachment.SceneAttachmentTypeID,attachment.Title,attachment.FilePath,attachment.ExternalUrl,attachment.Notes},commandType:CommandType.StoredProcedure);}
	public async Task DeleteAttachmentAsync(int sceneAttachmentId){using var connection=connectionFactory.CreateConnection();await connection.ExecuteAsync("dbo.SceneAttachment_Delete",new{SceneAttachmentID=sceneAttachmentId},commandType:CommandType.StoredProcedure);}
	/// <summary>
	/// Like the workflow read, this throws unless the procedure returns exactly one row. ChapterGoal_Get
	/// returns one for any chapter id, with empty fields when no goal is stored.
	/// </summary>
	public async Task<ChapterGoal> GetChapterGoalAsync(int chapterId){using var connection=connectionFactory.CreateConnection();return await connection.QuerySingleAsync<ChapterGoal>("dbo.ChapterGoal_Get",new{ChapterID=chapterId},commandType:CommandType.StoredProcedure);}
	/// <summary>
	/// Writes all five goal fields keyed by ChapterID and returns nothing; a null field is sent as
	/// SQL NULL rather than skipped.
	/// </summary>
	public async Task SaveChapterGoalAsync(ChapterGoal goal){using var connection=connectionFactory.CreateConnection();await connection.ExecuteAsync("dbo.ChapterGoal_Save",new{goal.ChapterID,goal.GoalSummary,goal.EmotionalGoal,goal.ReaderTakeaway,goal.MustInclude,goal.RisksOrConcerns},commandType:CommandType.StoredProcedure);}
	public async Task<IReadOnlyList<ChapterWorkflowScene>> GetChapterWorkflowAsync(int chapterId){using var connection=connectionFactory.CreateConnection();var rows=await connection.QueryAsync<ChapterWorkflowScene>("dbo.ChapterWorkflow_Summary",new{ChapterID=chapterId},commandType:CommandType.StoredProcedure);return rows.ToList();}
	/// <summary>
	/// A null projectId is sent as SQL NULL and queue is passed as given, so the procedure alone
	/// decides how each queue value selects scenes.
	/// </summary>
	public async Task<IReadOnlyList<WriterDashboardScene>> GetWriterDashboardScenesAsync(int? projectId,string queue){using var connection=connectionFactory.CreateConnection();var rows=await connection.QueryAsync<WriterDashboardScene>("dbo.WriterDashboard_Scenes",new{ProjectID=projectId,Queue=queue},commandType:CommandType.StoredProcedure);return rows.ToList();}
	public async Task<IReadOnlyList<StoryBibleAttentionItem>> GetWriterDashboardRemindersAsync(int? projectId){using var connection=connectionFactory.CreateConnection();var rows=await connection.QueryAsync<StoryBibleAttentionItem>("dbo.WriterDashboard_Reminders",new{ProjectID=projectId},commandType:CommandType.StoredProcedure);return rows.ToList();}
}
