/*
 * Builds the view model for a project's character relationship map as it stands at a chosen story
 * point. GetAsync loads the project's map data once, ranks every scene into a single story-wide
 * position, and turns the requested book, chapter or scene into a highest visible position. Each
 * relationship is then rebuilt from its events up to that position, filtered around an optional
 * focus character, and returned as graph nodes, links, a detailed list and dropdown options. The
 * static helpers share the scene-position dictionary, so all orderings and cut-offs use the same
 * sequence.
 */
using Microsoft.AspNetCore.Mvc.Rendering;
using PlotLine.Data;
using PlotLine.Models;
using PlotLine.ViewModels;

namespace PlotLine.Services;

public sealed class RelationshipMapService : IRelationshipMapService
{
    private readonly IProjectRepository _projects;
    private readonly ICharacterRepository _characters;

    public RelationshipMapService(IProjectRepository projects, ICharacterRepository characters)
    {
        _projects = projects;
        _characters = characters;
    }

    public async Task<RelationshipMapViewModel?> GetAsync(
        int projectId,
        int? bookId,
        int? chapterId,
        int? sceneId,
        int? focusCharacterId,
        bool showFullNetwork)
    {
        // A missing or non-positive project id falls back to the first project ListAsync returns;
        // if that list is empty the id stays 0 and is looked up as is.
        if (projectId <= 0)
        {
            var defaultProject = (await _projects.ListAsync()).FirstOrDefault();
            projectId = defaultProject?.ProjectID ?? 0;
        }

        var project = await _projects.GetAsync(projectId);
        if (project is null)
        {
            return null;
        }

        var data = await _characters.GetRelationshipMapAsync(projectId);
        var sceneOrder = BuildSceneOrder(data);
        var point = ResolveStoryPoint(data, sceneOrder, bookId, chapterId, sceneId);
        // Each relationship's events are put in story order: scene position, then creation date,
        // then id. Events whose scene has no position sort last.
        var eventsByRelationship = data.RelationshipEvents
            .GroupBy(x => x.CharacterRelationshipID)
            .ToDictionary(
                x => x.Key,
                x => x.OrderBy(e => SceneIndex(sceneOrder, e.SceneID))
                    .ThenBy(e => e.CreatedDate)
                    .ThenBy(e => e.RelationshipEventID)
                    .ToList());

        // Relationships that BuildRelationship drops as not yet begun are removed before sorting
        // by category and character names.
        var relationships = data.Relationships
            .Select(relationship => BuildRelationship(
                relationship,
                eventsByRelationship.TryGetValue(relationship.CharacterRelationshipID, out var events)
                    ? events
                    : [],
                sceneOrder,
                point.MaxSceneIndex))
            .Where(x => x is not null)
            .Select(x => x!)
            .OrderBy(x => x.RelationshipCategoryName)
            .ThenBy(x => x.CharacterAName)
            .ThenBy(x => x.CharacterBName)
            .ToList();

        // With a focus character and no full-network request, only links that touch the focus
        // character remain.
        if (focusCharacterId.HasValue && !showFullNetwork)
        {
            relationships = relationships
                .Where(x => x.CharacterAID == focusCharacterId || x.CharacterBID == focusCharacterId)
                .ToList();
        }

        var activeCharacterIds = relationships
            .SelectMany(x => new[] { x.CharacterAID, x.CharacterBID })
            .ToHashSet();

        // The focus character is added so its node still appears when none of its links survive
        // the filters.
        if (focusCharacterId.HasValue)
        {
            activeCharacterIds.Add(focusCharacterId.Value);
        }

        // When there is no focus and no relationship is left, every character becomes a node.
        // OrderByDescending on the bool puts the focus node first, because true sorts after false.
        var nodes = data.Characters
            .Where(x => activeCharacterIds.Contains(x.CharacterID) || (!focusCharacterId.HasValue && !relationships.Any()))
            .OrderByDescending(x => x.CharacterID == focusCharacterId)
            .ThenBy(x => x.CharacterName)
            .Select(x => new RelationshipMapNodeViewModel
            {
                CharacterID = x.CharacterID,
                CharacterName = x.CharacterName,
                CharacterImportance = x.CharacterImportance,
                IsFocus = x.CharacterID == focusCharacterId
            })
            .ToList();

        // The Selected flags on the dropdown options follow the resolved story point, not the raw
        // arguments, so a rejected scene id leaves no scene selected.
        return new RelationshipMapViewModel
        {
            Project = project,
            BookID = point.BookId,
            ChapterID = point.ChapterId,
            SceneID = point.SceneId,
            FocusCharacterID = focusCharacterId,
            ShowFullNetwork = showFullNetwork,
            StoryPointLabel = point.Label,
            BookOptions = data.Books
                .OrderBy(x => x.SortOrder)
                .ThenBy(x => x.BookNumber)
                .Select(x => new SelectListItem($"Book {x.BookNumber}: {x.BookTitle}", x.BookID.ToString(), x.BookID == point.BookId))
                .ToList(),
            ChapterOptions = data.Chapters
                .OrderBy(x => BookSort(data, x.BookID))
                .ThenBy(x => x.SortOrder)
                .Select(x => new SelectListItem($"Ch {x.ChapterNumber}: {x.ChapterTitle}", x.ChapterID.ToString(), x.ChapterID == point.ChapterId))
                .ToList(),
            SceneOptions = data.Scenes
                .OrderBy(x => SceneIndex(sceneOrder, x.SceneID))
                .Select(x => new SelectListItem($"Ch {ChapterNumber(data, x.ChapterID)} / Scene {x.SceneNumber}: {x.SceneTitle}", x.SceneID.ToString(), x.SceneID == point.SceneId))
                .ToList(),
            CharacterOptions = data.Characters
                .OrderBy(x => x.CharacterName)
                .Select(x => new SelectListItem(x.CharacterName, x.CharacterID.ToString(), x.CharacterID == focusCharacterId))
                .ToList(),
            Categories = data.RelationshipCategories
                .OrderBy(x => x.SortOrder)
                .Select(x => new RelationshipMapCategoryViewModel
                {
                    RelationshipCategoryID = x.RelationshipCategoryID,
                    CategoryName = x.CategoryName,
                    CssClass = RelationshipCategoryCss(x.CategoryName)
                })
                .ToList(),
            Nodes = nodes,
            Links = relationships.Select(x => new RelationshipMapLinkViewModel
            {
                CharacterRelationshipID = x.CharacterRelationshipID,
                SourceCharacterID = x.CharacterAID,
                TargetCharacterID = x.CharacterBID,
                RelationshipLabel = x.RelationshipTypeName,
                CategoryName = x.RelationshipCategoryName,
                CssClass = x.CssClass,
                Intensity = x.CurrentIntensity
            }).ToList(),
            Relationships = relationships
        };
    }

    /// <summary>
    /// Returns null for a relationship that is not initial and has events, none of them visible
    /// yet. Relationships with no events at all are always kept.
    /// </summary>
    private static RelationshipMapRelationshipViewModel? BuildRelationship(
        CharacterRelationship relationship,
        IReadOnlyList<RelationshipEvent> events,
        IReadOnlyDictionary<int, int> sceneOrder,
        int maxSceneIndex)
    {
        // A negative maxSceneIndex means "Project Start", so no event is visible. Events in
        // unknown scenes get int.MaxValue and never pass the cut-off.
        var visibleEvents = maxSceneIndex < 0
            ? []
            : events.Where(x => SceneIndex(sceneOrder, x.SceneID) <= maxSceneIndex).ToList();

        if (!relationship.IsInitialRelationship && events.Any() && visibleEvents.Count == 0)
        {
            return null;
        }

        // The last event in story order sets the current state, intensity and notes. With no
        // visible event, the initial values are used.
        var lastVisible = visibleEvents
            .OrderBy(x => SceneIndex(sceneOrder, x.SceneID))
            .ThenBy(x => x.CreatedDate)
            .ThenBy(x => x.RelationshipEventID)
            .LastOrDefault();

        // The initial state falls back to the relationship type name when no initial state name is
        // set.
        var initialState = relationship.InitialRelationshipStateName ?? relationship.RelationshipTypeName;
        var currentState = lastVisible?.RelationshipStateName ?? initialState;
        // The history list always starts with the initial entry, followed by the visible events in
        // story order.
        var history = new List<RelationshipMapHistoryItemViewModel>
        {
            new()
            {
                Label = "Initial State",
                StateName = initialState,
                Intensity = relationship.InitialIntensity,
                Notes = relationship.Notes
            }
        };

        history.AddRange(visibleEvents.Select(x => new RelationshipMapHistoryItemViewModel
        {
            Label = $"{x.BookTitle} / Ch {x.ChapterNumber} / Scene {x.SceneNumber}: {x.SceneTitle}",
            StateName = x.RelationshipStateName,
            Intensity = x.Intensity,
            Notes = x.Description,
            SceneID = x.SceneID
        }));

        return new RelationshipMapRelationshipViewModel
        {
            CharacterRelationshipID = relationship.CharacterRelationshipID,
            CharacterAID = relationship.CharacterAID,
            CharacterAName = relationship.CharacterAName,
            CharacterBID = relationship.CharacterBID,
            CharacterBName = relationship.CharacterBName,
            RelationshipTypeName = relationship.RelationshipTypeName,
            RelationshipCategoryName = relationship.RelationshipCategoryName,
            CssClass = RelationshipCategoryCss(relationship.RelationshipCategoryName),
            InitialStateName = initialState,
            CurrentStateName = currentState,
            InitialIntensity = relationship.InitialIntensity,
            CurrentIntensity = lastVisible?.Intensity ?? relationship.InitialIntensity,
            IsReciprocal = relationship.IsReciprocal,
            Notes = lastVisible?.Description ?? relationship.Notes,
            History = history
        };
    }

    /// <summary>
    /// Gives each scene a zero-based position ordered by book sort order, chapter sort order, scene
    /// sort order and scene number. For example, book 1 with scenes A and B and book 2 with scene C
    /// gives A=0, B=1, C=2. Duplicate SceneIDs would make ToDictionary throw.
    /// </summary>
    private static IReadOnlyDictionary<int, int> BuildSceneOrder(RelationshipMapData data)
    {
        var bookSort = data.Books.ToDictionary(x => x.BookID, x => x.SortOrder);
        var chapterSort = data.Chapters.ToDictionary(x => x.ChapterID, x => x.SortOrder);

        // A scene whose chapter or book cannot be found gets sort key 0, so it sorts among the
        // first book or chapter.
        return data.Scenes
            .OrderBy(x => bookSort.TryGetValue(data.Chapters.FirstOrDefault(c => c.ChapterID == x.ChapterID)?.BookID ?? 0, out var b) ? b : 0)
            .ThenBy(x => chapterSort.TryGetValue(x.ChapterID, out var c) ? c : 0)
            .ThenBy(x => x.SortOrder)
            .ThenBy(x => x.SceneNumber)
            .Select((scene, index) => new { scene.SceneID, Index = index })
            .ToDictionary(x => x.SceneID, x => x.Index);
    }

    /// <summary>
    /// The most specific valid choice wins: scene, then chapter, then book, then project start. Ids
    /// with no positioned scene fall through to the next level.
    /// </summary>
    private static (int? BookId, int? ChapterId, int? SceneId, int MaxSceneIndex, string Label) ResolveStoryPoint(
        RelationshipMapData data,
        IReadOnlyDictionary<int, int> sceneOrder,
        int? bookId,
        int? chapterId,
        int? sceneId)
    {
        // A scene must have a position in the scene order. Because the order is built from
        // data.Scenes, the First call below always finds it.
        if (sceneId.HasValue && sceneOrder.ContainsKey(sceneId.Value))
        {
            var scene = data.Scenes.First(x => x.SceneID == sceneId.Value);
            var chapter = data.Chapters.FirstOrDefault(x => x.ChapterID == scene.ChapterID);
            var book = chapter is null ? null : data.Books.FirstOrDefault(x => x.BookID == chapter.BookID);
            return (
                book?.BookID,
                chapter?.ChapterID,
                scene.SceneID,
                sceneOrder[scene.SceneID],
                $"{book?.BookTitle ?? "Book"} / Ch {chapter?.ChapterNumber} / Scene {scene.SceneNumber}");
        }

        // A chapter resolves to its last scene. For example, scenes at positions 3, 4 and 5 give a
        // cut-off of 5, so events through the chapter's end are visible.
        if (chapterId.HasValue)
        {
            var scenes = data.Scenes.Where(x => x.ChapterID == chapterId.Value && sceneOrder.ContainsKey(x.SceneID)).ToList();
            if (scenes.Count > 0)
            {
                var chapter = data.Chapters.FirstOrDefault(x => x.ChapterID == chapterId.Value);
                var book = chapter is null ? null : data.Books.FirstOrDefault(x => x.BookID == chapter.BookID);
                return (
                    book?.BookID,
                    chapter?.ChapterID,
                    null,
                    scenes.Max(x => sceneOrder[x.SceneID]),
                    $"End of {book?.BookTitle ?? "Book"} / Ch {chapter?.ChapterNumber}");
            }
        }

        // A book covers the scenes of all its chapters, and the cut-off is the highest of their
        // positions.
        if (bookId.HasValue)
        {
            var chapterIds = data.Chapters.Where(x => x.BookID == bookId.Value).Select(x => x.ChapterID).ToHashSet();
            var scenes = data.Scenes.Where(x => chapterIds.Contains(x.ChapterID) && sceneOrder.ContainsKey(x.SceneID)).ToList();
            if (scenes.Count > 0)
            {
                var book = data.Books.FirstOrDefault(x => x.BookID == bookId.Value);
                return (book?.BookID, null, null, scenes.Max(x => sceneOrder[x.SceneID]), $"End of {book?.BookTitle ?? "Book"}");
            }
        }

        // A cut-off of -1 hides every event, so only the relationships' initial states are shown.
        return (null, null, null, -1, "Project Start");
    }

    /// <summary>
    /// Unknown scenes map to int.MaxValue, so they sort after all known scenes and stay above any
    /// cut-off.
    /// </summary>
    private static int SceneIndex(IReadOnlyDictionary<int, int> sceneOrder, int sceneId)
        => sceneOrder.TryGetValue(sceneId, out var index) ? index : int.MaxValue;

    /// <summary>
    /// A missing book gives sort value 0.
    /// </summary>
    private static int BookSort(RelationshipMapData data, int bookId)
        => data.Books.FirstOrDefault(x => x.BookID == bookId)?.SortOrder ?? 0;

    /// <summary>
    /// A missing chapter gives number 0 in the scene option labels.
    /// </summary>
    private static decimal ChapterNumber(RelationshipMapData data, int chapterId)
        => data.Chapters.FirstOrDefault(x => x.ChapterID == chapterId)?.ChapterNumber ?? 0;

    /// <summary>
    /// Matching is exact and case-sensitive, so null or any other category name gets the "other"
    /// class.
    /// </summary>
    private static string RelationshipCategoryCss(string? categoryName) => categoryName switch
    {
        "Family" => "relationship-category-family",
        "Friendship" => "relationship-category-friendship",
        "Romantic / Sexual" => "relationship-category-romantic",
        "Hostile / Conflict" => "relationship-category-hostile",
        "Professional / Social" => "relationship-category-professional",
        _ => "relationship-category-other"
    };
}
