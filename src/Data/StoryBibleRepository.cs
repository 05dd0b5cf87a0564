/*
 * Reads the story bible views of one project: each method calls its own stored procedure with the
 * project id and maps the rows to a summary model. Every call opens its own connection and
 * disposes it when the method returns, so the methods share no state and can be called in any
 * order.
 */
using PlotLine.Models;
using Dapper;
using System.Data;
namespace PlotLine.Data;
public sealed class StoryBibleRepository(ISqlConnectionFactory connectionFactory) : IStoryBibleRepository
{
	/// <summary>
	/// Dapper maps result columns to properties by name, ignoring columns with no matching property
	/// and leaving unmatched properties at their defaults. ToList materializes the rows so the
	/// caller still has its list after the connection is disposed.
	/// </summary>
	public async Task<IReadOnlyList<StoryBibleCharacterSummary>> GetCharacterSummariesAsync(int projectId)
	{
		using var connection=connectionFactory.CreateConnection();
		var rows=await connection.QueryAsync<StoryBibleCharacterSummary>("dbo.StoryBible_CharacterSummaries", new { ProjectID=projectId }, commandType:CommandType.StoredProcedure);
		return rows.ToList();
	}
	public async Task<IReadOnlyList<StoryBibleThreadSummary>> GetThreadSummariesAsync(int projectId)
	{
		using var connection=connectionFactory.CreateConnection();
		var rows=await connection.QueryAsync<StoryBibleThreadSummary>("dbo.StoryBible_ThreadSummaries", new { ProjectID=projectId }, commandType:CommandType.StoredProcedure);
		return rows.ToList();
	}
	public async Task<IReadOnlyList<StoryBibleAssetSummary>> GetAssetSummariesAsync(int projectId)
	{
		using var connection=connectionFactory.CreateConnection();
		var rows=await connection.QueryAsync<StoryBibleAssetSummary>("dbo.StoryBible_AssetSummaries", new { ProjectID=projectId }, commandType:CommandType.StoredProcedure);
		return rows.ToList();
	}
	public async Task<IReadOnlyList<StoryBibleRelationshipSummary>> GetRelationshipSummariesAsync(int projectId)
	{
		using var connection=connectionFactory.CreateConnection();
		var rows=await connection.QueryAsync<StoryBibleRelationshipSummary>("dbo.StoryBible_RelationshipSummaries", new { ProjectID=projectId }, commandType:CommandType.StoredProcedure);
		return rows.ToList();
	}
	public async Task<IReadOnlyList<StoryBibleLocationSummary>> GetLocationSummariesAsync(int projectId)
	{
		using var connection=connectionFactory.CreateConnection();
		var rows=await connection.QueryAsync<StoryBibleLocationSummary>("dbo.StoryBible_LocationSummaries", new { ProjectID=projectId }, commandType:CommandType.StoredProcedure);
		return rows.ToList();
	}
	public async Task<IReadOnlyList<StoryBibleTimelineSummary>> GetTimelineSummaryAsync(int projectId)
	{
		using var connection=connectionFactory.CreateConnection();
		var rows=await connection.QueryAsync<StoryBibleTimelineSummary>("dbo.StoryBible_TimelineSummary", new { ProjectID=projectId }, commandType:CommandType.StoredProcedure);
		return rows.ToList();
	}
	/// <summary>
	/// Open questions map to StoryBibleAttentionItem, the same model the writer dashboard reminders
	/// use, so a change to that model affects the column mapping of both procedures.
	/// </summary>
	public async Task<IReadOnlyList<StoryBibleAttentionItem>> GetOpenQuestionsAsync(int projectId)
	{
		using var connection=connectionFactory.CreateConnection();
		var rows=await connection.QueryAsync<StoryBibleAttentionItem>("dbo.StoryBible_OpenQuestions", new { ProjectID=projectId }, commandType:CommandType.StoredProcedure);
		return rows.ToList();
	}
	public async Task<IReadOnlyList<StoryBibleRevisionItem>> GetRevisionProgressAsync(int projectId)
	{
		using var connection=connectionFactory.CreateConnection();
		var rows=await connection.QueryAsync<StoryBibleRevisionItem>("dbo.StoryBible_RevisionProgress", new { ProjectID=projectId }, commandType:CommandType.StoredProcedure);
		return rows.ToList();
	}
	/// <summary>
	/// The search text is passed unchanged as SearchText; trimming and empty strings are left to
	/// the procedure, and a null query reaches it as SQL NULL.
	/// </summary>
	public async Task<IReadOnlyList<StoryBibleSearchResult>> SearchAsync(int projectId,string query)
	{
		using var connection=connectionFactory.CreateConnection();
		var rows=await connection.QueryAsync<StoryBibleSearchResult>("dbo.StoryBible_Search", new { ProjectID=projectId, SearchText=query }, commandType:CommandType.StoredProcedure);
		return rows.ToList();
	}
}
