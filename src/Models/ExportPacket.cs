/*
 * Carries everything one export needs in a single object. It holds a title, optional scene and
 * chapter headers, an optional character with lists filed under that character, and lists of
 * timeline, character, thread, asset, relationship and location summaries, along with brief items,
 * research items, search results, open questions and revision items. Every list starts as an empty
 * array, so a consumer can enumerate any of them without a null check even when only a few are
 * filled.
 */
namespace PlotLine.Models;

public sealed class ExportPacket
{
    public string Title { get; set; } = string.Empty;
    /// <summary>
    /// The two headers and the character are nullable, so a consumer has to test each one before
    /// reading it.
    /// </summary>
    public ExportSceneBriefHeader? SceneHeader { get; set; }
    public ExportChapterBriefHeader? ChapterHeader { get; set; }
    public Character? Character { get; set; }
    /// <summary>
    /// These four lists use a Character prefix and sit beside the Character property. Each one is
    /// filled independently of the others.
    /// </summary>
    public IReadOnlyList<CharacterRelationship> CharacterRelationships { get; set; } = Array.Empty<CharacterRelationship>();
    public IReadOnlyList<SceneCharacter> CharacterAppearances { get; set; } = Array.Empty<SceneCharacter>();
    public IReadOnlyList<CharacterKnowledgeItem> CharacterKnowledge { get; set; } = Array.Empty<CharacterKnowledgeItem>();
    public IReadOnlyList<AssetCustodyEvent> CharacterCustody { get; set; } = Array.Empty<AssetCustodyEvent>();
    public IReadOnlyList<StoryBibleTimelineSummary> Timeline { get; set; } = Array.Empty<StoryBibleTimelineSummary>();
    public IReadOnlyList<StoryBibleCharacterSummary> Characters { get; set; } = Array.Empty<StoryBibleCharacterSummary>();
    public IReadOnlyList<StoryBibleThreadSummary> PlotThreads { get; set; } = Array.Empty<StoryBibleThreadSummary>();
    public IReadOnlyList<StoryBibleAssetSummary> Assets { get; set; } = Array.Empty<StoryBibleAssetSummary>();
    public IReadOnlyList<StoryBibleRelationshipSummary> Relationships { get; set; } = Array.Empty<StoryBibleRelationshipSummary>();
    public IReadOnlyList<StoryBibleLocationSummary> Locations { get; set; } = Array.Empty<StoryBibleLocationSummary>();
    /// <summary>
    /// ResearchItems entries carry their own book, chapter and scene position, so a research item
    /// can be placed without the headers above.
    /// </summary>
    public IReadOnlyList<ExportBriefItem> Items { get; set; } = Array.Empty<ExportBriefItem>();
    public IReadOnlyList<ExportResearchItem> ResearchItems { get; set; } = Array.Empty<ExportResearchItem>();
    public IReadOnlyList<StoryBibleSearchResult> SearchResults { get; set; } = Array.Empty<StoryBibleSearchResult>();
    public IReadOnlyList<StoryBibleAttentionItem> OpenQuestions { get; set; } = Array.Empty<StoryBibleAttentionItem>();
    public IReadOnlyList<StoryBibleRevisionItem> RevisionItems { get; set; } = Array.Empty<StoryBibleRevisionItem>();
}
