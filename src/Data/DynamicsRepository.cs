/*
 * Loads character-dynamics views for a character, a relationship or a whole project through stored
 * procedures called with Dapper, and also starts the project's continuity checks. Each read method
 * gets its own connection from the injected factory and runs one procedure that returns several
 * result sets. It reads those sets strictly in the order the procedure emits them and packs them
 * into a named tuple. No state is kept between calls, and the connection and reader are disposed
 * when each method returns.
 */
using System.Data;
using Dapper;
using PlotLine.Models;

namespace PlotLine.Data;

public sealed class DynamicsRepository(ISqlConnectionFactory connectionFactory) : IDynamicsRepository
{
    public async Task<(Character? Character, IReadOnlyList<CharacterArcPoint> ArcPoints, IReadOnlyList<RelationshipEvent> RelationshipEvents, IReadOnlyList<CharacterKnowledgeItem> KnowledgeItems, IReadOnlyList<DynamicsIssue> Issues)> GetCharacterArcAsync(int characterId)
    {
        using var connection = connectionFactory.CreateConnection();
        // The grid reader is declared after the connection, so it is disposed first when the
        // method exits, before its connection closes. Each read consumes the next result set
        // whatever type it asks for, so the reads below must follow the procedure's set order. A
        // swapped read would map one set's columns onto another set's type.
        using var result = await connection.QueryMultipleAsync("dbo.Dynamics_CharacterArc", new { CharacterId = characterId }, commandType: CommandType.StoredProcedure);
        // An unknown id gives zero rows here and so a null character, yet the later sets are still
        // read. More than one row throws.
        var character = await result.ReadSingleOrDefaultAsync<Character>();
        // ToList yields a concrete list that fits the tuple's IReadOnlyList element. An empty
        // result set becomes an empty list, never null.
        var arcPoints = (await result.ReadAsync<CharacterArcPoint>()).ToList();
        var relationshipEvents = (await result.ReadAsync<RelationshipEvent>()).ToList();
        var knowledgeItems = (await result.ReadAsync<CharacterKnowledgeItem>()).ToList();
        var issues = (await result.ReadAsync<DynamicsIssue>()).ToList();
        return (character, arcPoints, relationshipEvents, knowledgeItems, issues);
    }

    public async Task<(CharacterRelationship? Relationship, IReadOnlyList<RelationshipProgressionPoint> Points, IReadOnlyList<DynamicsIssue> Issues)> GetRelationshipEvolutionAsync(int characterRelationshipId)
    {
        using var connection = connectionFactory.CreateConnection();
        using var result = await connection.QueryMultipleAsync("dbo.Dynamics_RelationshipEvolution", new { CharacterRelationshipId = characterRelationshipId }, commandType: CommandType.StoredProcedure);
        // The same single-row rule applies: a missing relationship comes back as null, while the
        // point and issue sets are still read after it.
        var relationship = await result.ReadSingleOrDefaultAsync<CharacterRelationship>();
        var progressionPoints = (await result.ReadAsync<RelationshipProgressionPoint>()).ToList();
        var issues = (await result.ReadAsync<DynamicsIssue>()).ToList();
        return (relationship, progressionPoints, issues);
    }

    public async Task<(Character? Character, IReadOnlyList<CharacterKnowledgeItem> KnowledgeItems, IReadOnlyList<DynamicsIssue> Issues)> GetKnowledgeTimelineAsync(int characterId)
    {
        using var connection = connectionFactory.CreateConnection();
        using var result = await connection.QueryMultipleAsync("dbo.Dynamics_KnowledgeTimeline", new { CharacterId = characterId }, commandType: CommandType.StoredProcedure);
        var character = await result.ReadSingleOrDefaultAsync<Character>();
        var knowledgeItems = (await result.ReadAsync<CharacterKnowledgeItem>()).ToList();
        var issues = (await result.ReadAsync<DynamicsIssue>()).ToList();
        return (character, knowledgeItems, issues);
    }

    public async Task<(IReadOnlyList<CharacterPairingSummary> Summaries, IReadOnlyList<DynamicsIssue> Issues)> GetStoryDynamicsAsync(int projectId)
    {
        using var connection = connectionFactory.CreateConnection();
        // The dashboard has no header row, so the first set is the pairing summaries and the
        // second the issues. The local names differ from the tuple element names, but only
        // position matters.
        using var result = await connection.QueryMultipleAsync("dbo.Dynamics_StoryDashboard", new { ProjectId = projectId }, commandType: CommandType.StoredProcedure);
        var relationshipStance = (await result.ReadAsync<CharacterPairingSummary>()).ToList();
        var needsAttention = (await result.ReadAsync<DynamicsIssue>()).ToList();
        return (relationshipStance, needsAttention);
    }

    public async Task RunContinuityChecksAsync(int projectId, int? bookId, int? sceneId)
    {
        using var connection = connectionFactory.CreateConnection();
        // ExecuteAsync returns only an affected-row count, which is ignored here. An absent book
        // or scene id is sent as a database null, so the narrowing is left to the procedure.
        await connection.ExecuteAsync("dbo.Dynamics_RunContinuityChecks", new { ProjectId = projectId, BookId = bookId, SceneId = sceneId }, commandType: CommandType.StoredProcedure);
    }
}
