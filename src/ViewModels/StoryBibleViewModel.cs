/*
 * Holds everything one story bible view renders for a project: the project itself, the optional
 * query text, and one list each for characters, plot threads, assets, relationships, locations,
 * timeline entries, open questions, revision items and search results. Every list starts as an
 * empty array, so a view given a model that was never filled enumerates nothing instead of failing
 * on null.
 */
using PlotLine.Models;

namespace PlotLine.ViewModels;

public sealed class StoryBibleViewModel
{
    public Project Project { get; set; } = new();
    public string? Query { get; set; }
    public IReadOnlyList<StoryBibleCharacterSummary> Characters { get; set; } = Array.Empty<StoryBibleCharacterSummary>();
    public IReadOnlyList<StoryBibleThreadSummary> PlotThreads { get; set; } = Array.Empty<StoryBibleThreadSummary>();
    public IReadOnlyList<StoryBibleAssetSummary> Assets { get; set; } = Array.Empty<StoryBibleAssetSummary>();
    public IReadOnlyList<StoryBibleRelationshipSummary> Relationships { get; set; } = Array.Empty<StoryBibleRelationshipSummary>();
    public IReadOnlyList<StoryBibleLocationSummary> Locations { get; set; } = Array.Empty<StoryBibleLocationSummary>();
    public IReadOnlyList<StoryBibleTimelineSummary> Timeline { get; set; } = Array.Empty<StoryBibleTimelineSummary>();
    public IReadOnlyList<StoryBibleAttentionItem> OpenQuestions { get; set; } = Array.Empty<StoryBibleAttentionItem>();
    public IReadOnlyList<StoryBibleRevisionItem> RevisionItems { get; set; } = Array.Empty<StoryBibleRevisionItem>();
    public IReadOnlyList<StoryBibleSearchResult> SearchResults { get; set; } = Array.Empty<StoryBibleSearchResult>();
}
