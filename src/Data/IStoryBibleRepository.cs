/*
 * Declares async queries that return story-bible summaries for one project: characters, threads,
 * assets, relationships, locations, timeline, open questions, revision progress and a text search.
 */
using PlotLine.Models;

namespace PlotLine.Data;

public interface IStoryBibleRepository
{
    Task<IReadOnlyList<StoryBibleCharacterSummary>> GetCharacterSummariesAsync(int projectId);
    Task<IReadOnlyList<StoryBibleThreadSummary>> GetThreadSummariesAsync(int projectId);
    Task<IReadOnlyList<StoryBibleAssetSummary>> GetAssetSummariesAsync(int projectId);
    Task<IReadOnlyList<StoryBibleRelationshipSummary>> GetRelationshipSummariesAsync(int projectId);
    Task<IReadOnlyList<StoryBibleLocationSummary>> GetLocationSummariesAsync(int projectId);
    Task<IReadOnlyList<StoryBibleTimelineSummary>> GetTimelineSummaryAsync(int projectId);
    Task<IReadOnlyList<StoryBibleAttentionItem>> GetOpenQuestionsAsync(int projectId);
    Task<IReadOnlyList<StoryBibleRevisionItem>> GetRevisionProgressAsync(int projectId);
    /// <summary>
    /// The search is the only member that takes a free-text query string in addition to the project
    /// id.
    /// </summary>
    Task<IReadOnlyList<StoryBibleSearchResult>> SearchAsync(int projectId, string query);
}
