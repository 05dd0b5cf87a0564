/*
 * Declares read models that follow characters and relationships through the story. Each query
 * returns its data as a named tuple together with a list of DynamicsIssue entries, and arc,
 * knowledge and relationship queries are keyed by a single id. A separate call runs continuity
 * checks over a project.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using PlotLine.Models;

namespace PlotLine.Data;

public interface IDynamicsRepository
{
    Task<(Character Character, IReadOnlyList<CharacterArcPoint> ArcPoints, IReadOnlyList<RelationshipEvent> RelationshipEvents, IReadOnlyList<CharacterKnowledgeItem> KnowledgeItems, IReadOnlyList<DynamicsIssue> Issues)> GetCharacterArcAsync(int characterId);
    Task<(CharacterRelationship Relationship, IReadOnlyList<RelationshipProgressionPoint> Points, IReadOnlyList<DynamicsIssue> Issues)> GetRelationshipEvolutionAsync(int characterRelationshipId);
    Task<(Character Character, IReadOnlyList<CharacterKnowledgeItem> KnowledgeItems, IReadOnlyList<DynamicsIssue> Issues)> GetKnowledgeTimelineAsync(int characterId);
    Task<(IReadOnlyList<CharacterPairingSummary> Summaries, IReadOnlyList<DynamicsIssue> Issues)> GetStoryDynamicsAsync(int projectId);
    /// <summary>
    /// Returns no value, and the book and scene ids optionally narrow the scope of the checks
    /// within the project.
    /// </summary>
    Task RunContinuityChecksAsync(int projectId, int? bookId, int? sceneId);
}
