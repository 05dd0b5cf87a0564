/*
 * Defines the shapes of an import package's chapters, scenes and scene characters, a validation
 * result that collects messages in separate lists, and a preview that reports counts for the
 * package before it is imported. The preview holds the package and its validation result along
 * with lists of names and references that did not match. Every count is computed each time it is
 * read, so the lists must be filled through the init properties when the preview is built.
 * Resolved counts are totals minus unresolved entries, held at zero or above.
 */
namespace PlotLine.Models;

public sealed class ImportSceneReferenceDto
{
    public string? SceneRef { get; set; }
    public int? BookOrder { get; set; }
    public int? ChapterOrder { get; set; }
    public int? SceneOrder { get; set; }
}

public sealed class ImportChapterDto
{
    /// <summary>
    /// Decimal lets a chapter number be fractional, such as 2.5, while Order is a separate integer
    /// position.
    /// </summary>
    public decimal ChapterNumber { get; set; }
    public string Title { get; set; } = string.Empty;
    public int Order { get; set; }
    public string? Summary { get; set; }
    public string? Notes { get; set; }
    public List<ImportSceneDto> Scenes { get; set; } = new();
}

public sealed class ImportSceneDto
{
    public decimal SceneNumber { get; set; }
    public string Title { get; set; } = string.Empty;
    public int Order { get; set; }
    public string? Summary { get; set; }
    public string? PovCharacterName { get; set; }
    public string? LocationName { get; set; }
    public string? DateTimeText { get; set; }
    public string? PurposeText { get; set; }
    public string? OutcomeText { get; set; }
    public string? Notes { get; set; }
    /// <summary>
    /// Initialised to an empty list so the appearance counts can walk it without null checks.
    /// </summary>
    public List<ImportSceneCharacterDto> SceneCharacters { get; set; } = new();
}

public sealed class ImportSceneCharacterDto
{
    public string CharacterName { get; set; } = string.Empty;
    public string? RoleInScene { get; set; }
    public int? Importance { get; set; }
    public string? Notes { get; set; }
}

public sealed class ImportValidationResult
{
    /// <summary>
    /// Only errors decide validity; warnings, corrections, skipped items and unresolved references
    /// do not make the result invalid.
    /// </summary>
    public bool IsValid => Errors.Count == 0;
    public List<string> Errors { get; } = new();
    public List<string> Warnings { get; } = new();
    public List<string> AutoCorrections { get; } = new();
    public List<string> SkippedItems { get; } = new();
    public List<string> UnresolvedReferences { get; } = new();
}

public sealed class ImportPreview
{
    public PlotLineImportPackage? Package { get; init; }
    public bool HasDuplicateProjectTitle { get; init; }
    public string? DuplicateImportProjectTitle { get; init; }
    public int ErrorCount => Validation.Errors.Count;
    public int WarningCount => Validation.Warnings.Count;
    /// <summary>
    /// Adds the preview's own list to the validation result's list, so an entry present in both is
    /// counted twice.
    /// </summary>
    public int AutoCorrectionCount => AutoCorrections.Count + Validation.AutoCorrections.Count;
    public int SkippedItemCount => SkippedItems.Count + Validation.SkippedItems.Count;
    /// <summary>
    /// Sums only the three reference lists; the unmatched name lists such as UnmatchedPovNames are
    /// not part of this count.
    /// </summary>
    public int UnresolvedReferenceCount => UnresolvedThreadEventReferences.Count + UnresolvedAssetReferences.Count + UnresolvedSceneDependencyReferences.Count;

    /// <summary>
    /// Each package-based count returns 0 when Package is null.
    /// </summary>
    public int BookCount => Package?.Books.Count ?? 0;
    public int CharacterCount => Package?.Characters.Count ?? 0;
    public int LocationCount => Package?.Locations.Count ?? 0;
    public int PlotLineCount => Package?.PlotLines.Count ?? 0;
    public int PlotThreadCount => Package?.PlotLines.Sum(plotLine => plotLine.Threads.Count) ?? 0;
    public int ThreadEventCount => Package?.PlotLines.Sum(plotLine => plotLine.Threads.Sum(thread => thread.Events.Count)) ?? 0;
    /// <summary>
    /// The clamp keeps the count at zero when there are more unresolved references than events, for
    /// example 2 events and 3 references gives 0 rather than -1.
    /// </summary>
    public int ResolvedThreadEventCount => Math.Max(0, ThreadEventCount - UnresolvedThreadEventReferences.Count);
    public int StoryAssetCount => Package?.StoryAssets.Count ?? 0;
    public int AssetStateCount => Package?.StoryAssets.Sum(asset => asset.States.Count) ?? 0;
    public int AssetEventCount => Package?.StoryAssets.Sum(asset => asset.Events.Count) ?? 0;
    public int AssetCustodyCount => Package?.StoryAssets.Count(asset => !string.IsNullOrWhiteSpace(asset.InitialOwnerCharacterName)) ?? 0;
    /// <summary>
    /// Unresolved asset entries are sorted by a case-insensitive search for "state" in their text;
    /// with 4 states and the entries "State missing" and "event gone", this gives 4 - 1 = 3. An
    /// entry that contains both words is taken off both this count and the event count.
    /// </summary>
    public int ResolvedAssetStateCount => Math.Max(0, AssetStateCount - UnresolvedAssetReferences.Count(x => x.Contains("state", StringComparison.OrdinalIgnoreCase)));
    public int ResolvedAssetEventCount => Math.Max(0, AssetEventCount - UnresolvedAssetReferences.Count(x => x.Contains("event", StringComparison.OrdinalIgnoreCase)));
    /// <summary>
    /// An asset's custody counts as unresolved when its trimmed owner name appears in
    /// UnmatchedAssetOwnerNames, compared without regard to case; assets with a blank owner are not
    /// counted in either total.
    /// </summary>
    public int ResolvedAssetCustodyCount => Math.Max(0, AssetCustodyCount - (Package?.StoryAssets.Count(asset => !string.IsNullOrWhiteSpace(asset.InitialOwnerCharacterName) && UnmatchedAssetOwnerNames.Contains(asset.InitialOwnerCharacterName.Trim(), StringComparer.OrdinalIgnoreCase)) ?? 0));
    public int SceneDependencyCount => Package?.SceneDependencies.Count ?? 0;
    public int ResolvedSceneDependencyCount => Math.Max(0, SceneDependencyCount - UnresolvedSceneDependencyReferences.Count);
    public int ChapterCount => Package?.Books.Sum(book => book.Chapters.Count) ?? 0;
    public int SceneCount => Package?.Books.Sum(book => book.Chapters.Sum(chapter => chapter.Scenes.Count)) ?? 0;
    /// <summary>
    /// Each scene adds its listed characters plus one for a POV character who is not already
    /// listed.
    /// </summary>
    public int SceneCharacterAppearanceCount => Package?.Books.Sum(book =>
        book.Chapters.Sum(chapter => chapter.Scenes.Sum(scene => scene.SceneCharacters.Count + AutoPovAppearanceCount(scene)))) ?? 0;

    /// <summary>
    /// Returns 1 only when the POV name is not blank and no listed character matches it after
    /// trimming, compared without regard to case. POV " Ana " with listed "ana" gives 0, and with
    /// only "Ben" listed it gives 1. A null character name matches nothing.
    /// </summary>
    private static int AutoPovAppearanceCount(ImportSceneDto scene)
        => string.IsNullOrWhiteSpace(scene.PovCharacterName) || !scene.SceneCharacters.All(x => !string.Equals(x.CharacterName?.Trim(), scene.PovCharacterName.Trim(), StringComparison.OrdinalIgnoreCase)) ? 0 : 1;
    public ImportValidationResult Validation { get; init; } = new();

    /// <summary>
    /// Defaults to empty arrays so the counts above can read these lists without null checks.
    /// </summary>
    public IReadOnlyList<ImportBookPreview> BookPreviews { get; init; } = Array.Empty<ImportBookPreview>();
    public IReadOnlyList<string> UnmatchedPovNames { get; init; } = Array.Empty<string>();
    public IReadOnlyList<string> UnmatchedLocationNames { get; init; } = Array.Empty<string>();
    public IReadOnlyList<string> UnmatchedSceneCharacterNames { get; init; } = Array.Empty<string>();
    public IReadOnlyList<string> UnresolvedThreadEventReferences { get; init; } = Array.Empty<string>();
    public IReadOnlyList<string> UnresolvedAssetReferences { get; init; } = Array.Empty<string>();
    public IReadOnlyList<string> UnmatchedAssetOwnerNames { get; init; } = Array.Empty<string>();
    public IReadOnlyList<string> UnmatchedAssetLocationNames { get; init; } = Array.Empty<string>();
    public IReadOnlyList<string> UnresolvedSceneDependencyReferences { get; init; } = Array.Empty<string>();
    public IReadOnlyList<string> AliasWarnings { get; init; } = Array.Empty<string>();
    public IReadOnlyList<string> AutoCorrections { get; init; } = Array.Empty<string>();
    public IReadOnlyList<string> SkippedItems { get; init; } = Array.Empty<string>();
}

public sealed class ImportBookPreview
{
    /// <summary>
    /// These counts come from Book itself, not from ChapterPreviews, so they stay correct even when
    /// no chapter previews are supplied.
    /// </summary>
    public int ChapterCount => Book.Chapters.Count;
    public int SceneCount => Book.Chapters.Sum(chapter => chapter.Scenes.Count);
    public ImportBookDto Book { get; init; } = new();

    public IReadOnlyList<ImportChapterPreview> ChapterPreviews { get; init; } = Array.Empty<ImportChapterPreview>();
}

public sealed class ImportChapterPreview
{
    public int SceneCount => Chapter.Scenes.Count;
    public ImportChapterDto Chapter { get; init; } = new();
}
