/*
 * Plain data models for the character pages: the list, edit and detail screens, the relationship
 * map, scene-keyed create and edit models, and per-character scene lanes. Only
 * CurrentRelationshipViewModel computes anything: it works out a relationship's present state,
 * intensity and notes from its latest event, falling back to the initial values. Display models
 * start their collections as empty lists and their Project or Character as a new blank object, so
 * a fresh instance has no nulls there until a caller assigns one.
 */
using Microsoft.AspNetCore.Mvc.Rendering;
using System.ComponentModel.DataAnnotations;
using PlotLine.Models;

namespace PlotLine.ViewModels;

public sealed class CharacterListViewModel
{
    public Project Project { get; set; } = new();

    public IReadOnlyList<Character> Characters { get; set; } = [];
}

/// <summary>
/// Edit form for one character. Only CharacterName is required, at most 200 characters; the other
/// details are optional. CharacterID and ProjectID are plain ints that default to 0.
/// </summary>
public sealed class CharacterEditViewModel
{
    public int CharacterID { get; set; }

    public int ProjectID { get; set; }

    [Display(Name = "Character name")]
    [Required]
    [StringLength(200)]
    public string CharacterName { get; set; } = string.Empty;

    [Display(Name = "Short name")]
    public string? ShortName { get; set; }

    public string? Sex { get; set; }

    [Display(Name = "Birth date")]
    public DateTime? BirthDate { get; set; }

    [Display(Name = "Age at series start")]
    public int? AgeAtSeriesStart { get; set; }

    public string? Height { get; set; }

    [Display(Name = "Eye colour")]
    public string? EyeColour { get; set; }

    /// <summary>
    /// Nullable, so a character can have no score; ImportanceOptions offers 10, 6 and 2 as preset
    /// values.
    /// </summary>
    [Display(Name = "Story importance")]
    public int? CharacterImportance { get; set; }

    [Display(Name = "Show in Quick Add Bar")]
    public bool ShowInQuickAddBar { get; set; }

    [Display(Name = "Default description")]
    public string? DefaultDescription { get; set; }

    public Project? Project { get; set; }

    /// <summary>
    /// Choices for CharacterImportance: three options carry the strings "10", "6" and "2" as
    /// values, and the first carries an empty value. The initializer runs on each construction, so
    /// every instance gets its own four-entry list.
    /// </summary>
    public IReadOnlyList<SelectListItem> ImportanceOptions { get; set; } =
    [
        new SelectListItem("Use timeline fallback", string.Empty),
        new SelectListItem("Major", "10"),
        new SelectListItem("Secondary / Supporting", "6"),
        new SelectListItem("Minor", "2")
    ];
}

/// <summary>
/// Data for the character detail page: the character's appearances, attribute events, knowledge and
/// relationships, plus a blank form and option lists for adding an initial relationship.
/// </summary>
public sealed class CharacterDetailViewModel
{
    public Project Project { get; set; } = new();

    public Character Character { get; set; } = new();

    public string DisplayAge { get; set; } = "Unknown";

    public IReadOnlyList<SceneCharacter> Appearances { get; set; } = [];

    public IReadOnlyList<CharacterAttributeEvent> AttributeEvents { get; set; } = [];

    public IReadOnlyList<CharacterKnowledgeItem> KnowledgeItems { get; set; } = [];

    public IReadOnlyList<CharacterRelationship> InitialRelationships { get; set; } = [];

    /// <summary>
    /// Unlike InitialRelationships, each entry here pairs a relationship with its events so the
    /// current state can be resolved.
    /// </summary>
    public IReadOnlyList<CurrentRelationshipViewModel> CurrentRelationships { get; set; } = [];

    public IReadOnlyList<RelationshipEvent> RelationshipEvents { get; set; } = [];

    public InitialRelationshipEditViewModel NewInitialRelationship { get; set; } = new();

    public IReadOnlyList<SelectListItem> CharacterOptions { get; set; } = [];

    public IReadOnlyList<SelectListItem> RelationshipTypeOptions { get; set; } = [];

    public IReadOnlyList<SelectListItem> RelationshipStateOptions { get; set; } = [];

    public IReadOnlyList<SelectListItem> BookOptions { get; set; } = [];
}

/// <summary>
/// Values come from LatestEvent when it is set and holds the field, otherwise from the
/// relationship's initial values; the derived properties never read Events.
/// </summary>
public sealed class CurrentRelationshipViewModel
{
    public CharacterRelationship Relationship { get; set; } = new();

    public RelationshipEvent? LatestEvent { get; set; }

    public IReadOnlyList<RelationshipEvent> Events { get; set; } = [];

    /// <summary>
    /// Falls back in three steps: the latest event's state name, then the initial state name, then
    /// the relationship type name. Example: with no latest event and no initial state, a
    /// relationship whose type is named "Friends" gives "Friends".
    /// </summary>
    public string CurrentStateName => LatestEvent?.RelationshipStateName
                                      ?? Relationship.InitialRelationshipStateName
                                      ?? Relationship.RelationshipTypeName;

    /// <summary>
    /// An event whose Intensity is null falls back to InitialIntensity instead of yielding null;
    /// only when both are null is the result null.
    /// </summary>
    public int? CurrentIntensity => LatestEvent?.Intensity ?? Relationship.InitialIntensity;

    /// <summary>
    /// Likewise, an event with no Description shows the relationship's Notes.
    /// </summary>
    public string? CurrentNotes => LatestEvent?.Description ?? Relationship.Notes;
}

/// <summary>
/// Data for the relationship map. BookID, ChapterID and SceneID are all nullable and record the
/// chosen book, chapter and scene; StoryPointLabel names that point and starts as "Project Start".
/// </summary>
public sealed class RelationshipMapViewModel
{
    public Project Project { get; set; } = new();

    public int? BookID { get; set; }

    public int? ChapterID { get; set; }

    public int? SceneID { get; set; }

    public int? FocusCharacterID { get; set; }

    public bool ShowFullNetwork { get; set; }

    public string StoryPointLabel { get; set; } = "Project Start";

    public IReadOnlyList<RelationshipMapCategoryViewModel> Categories { get; set; } = [];

    /// <summary>
    /// Nodes and Links make up the graph, while Relationships holds fuller per-relationship rows
    /// with initial and current values and a history.
    /// </summary>
    public IReadOnlyList<RelationshipMapNodeViewModel> Nodes { get; set; } = [];

    public IReadOnlyList<RelationshipMapLinkViewModel> Links { get; set; } = [];

    public IReadOnlyList<RelationshipMapRelationshipViewModel> Relationships { get; set; } = [];

    public IReadOnlyList<SelectListItem> BookOptions { get; set; } = [];

    public IReadOnlyList<SelectListItem> ChapterOptions { get; set; } = [];

    public IReadOnlyList<SelectListItem> SceneOptions { get; set; } = [];

    public IReadOnlyList<SelectListItem> CharacterOptions { get; set; } = [];
}

public sealed class RelationshipMapCategoryViewModel
{
    public int RelationshipCategoryID { get; set; }

    public string CategoryName { get; set; } = string.Empty;

    public string CssClass { get; set; } = "relationship-category-other";
}

public sealed class RelationshipMapNodeViewModel
{
    public int CharacterID { get; set; }

    public string CharacterName { get; set; } = string.Empty;

    public int? CharacterImportance { get; set; }

    public bool IsFocus { get; set; }
}

/// <summary>
/// One edge, with each end given as a character id. CategoryName and CssClass start as "Other" and
/// "relationship-category-other", the same defaults the category and relationship models use.
/// </summary>
public sealed class RelationshipMapLinkViewModel
{
    public int CharacterRelationshipID { get; set; }

    public int SourceCharacterID { get; set; }

    public int TargetCharacterID { get; set; }

    public string RelationshipLabel { get; set; } = string.Empty;

    public string CategoryName { get; set; } = "Other";

    public string CssClass { get; set; } = "relationship-category-other";

    public int? Intensity { get; set; }
}

public sealed class RelationshipMapRelationshipViewModel
{
    public int CharacterRelationshipID { get; set; }

    public int CharacterAID { get; set; }

    public string CharacterAName { get; set; } = string.Empty;

    public int CharacterBID { get; set; }

    public string CharacterBName { get; set; } = string.Empty;

    public string RelationshipTypeName { get; set; } = string.Empty;

    public string RelationshipCategoryName { get; set; } = "Other";

    public string CssClass { get; set; } = "relationship-category-other";

    public string InitialStateName { get; set; } = string.Empty;

    public string CurrentStateName { get; set; } = string.Empty;

    public int? InitialIntensity { get; set; }

    public int? CurrentIntensity { get; set; }

    public bool IsReciprocal { get; set; }

    public string? Notes { get; set; }

    public IReadOnlyList<RelationshipMapHistoryItemViewModel> History { get; set; } = [];
}

public sealed class RelationshipMapHistoryItemViewModel
{
    public string Label { get; set; } = string.Empty;

    public string StateName { get; set; } = string.Empty;

    public int? Intensity { get; set; }

    public string? Notes { get; set; }

    public int? SceneID { get; set; }
}

/// <summary>
/// Starting values for one relationship between CharacterID and RelatedCharacterID. These two and
/// RelationshipTypeID are plain ints that default to 0; the book, state, intensity and return
/// character are nullable.
/// </summary>
public sealed class InitialRelationshipEditViewModel
{
    public int CharacterRelationshipID { get; set; }

    public int ProjectID { get; set; }

    public int CharacterID { get; set; }

    public int? ReturnCharacterID { get; set; }

    public int RelatedCharacterID { get; set; }

    public int RelationshipTypeID { get; set; }

    public int? InitialBookID { get; set; }

    public int? InitialRelationshipStateID { get; set; }

    public int? InitialIntensity { get; set; }

    public bool IsReciprocal { get; set; }

    public bool ReaderInitiallyKnows { get; set; }

    public string? Notes { get; set; }
}

/// <summary>
/// CharacterID is nullable here, unlike in SceneCharacterEditViewModel, and NewCharacterName sits
/// beside it; every role, presence, location and note field is optional.
/// </summary>
public sealed class SceneCharacterCreateViewModel
{
    public int SceneID { get; set; }

    /// <summary>
    /// The project a new character is created in; the return project stands in when it is not
    /// posted.
    /// </summary>
    public int? ProjectID { get; set; }

    public int? CharacterID { get; set; }

    public string? NewCharacterName { get; set; }

    public int? RoleInSceneTypeID { get; set; }

    public int? PresenceTypeID { get; set; }

    public int? LocationID { get; set; }

    public int? EntryLocationID { get; set; }

    public int? ExitLocationID { get; set; }

    public string? AppearanceNotes { get; set; }

    public string? OutfitDescription { get; set; }

    public string? PhysicalCondition { get; set; }

    public string? EmotionalState { get; set; }

    public string? KnowledgeNotes { get; set; }

    public int? ReturnProjectID { get; set; }

    public int? ReturnBookID { get; set; }
}

public sealed class SceneCharacterEditViewModel
{
    public int SceneCharacterID { get; set; }

    public int SceneID { get; set; }

    public int CharacterID { get; set; }

    public int? RoleInSceneTypeID { get; set; }

    public int? PresenceTypeID { get; set; }

    public int? LocationID { get; set; }

    public int? EntryLocationID { get; set; }

    public int? ExitLocationID { get; set; }

    public string? AppearanceNotes { get; set; }

    public string? OutfitDescription { get; set; }

    public string? PhysicalCondition { get; set; }

    public string? EmotionalState { get; set; }

    public string? KnowledgeNotes { get; set; }

    public int? ReturnProjectID { get; set; }

    public int? ReturnBookID { get; set; }
}

public sealed class CharacterAttributeEventCreateViewModel
{
    public int SceneID { get; set; }

    public int CharacterID { get; set; }

    public int CharacterAttributeTypeID { get; set; }

    public string AttributeValue { get; set; } = string.Empty;

    public string? Description { get; set; }

    public int? ReturnProjectID { get; set; }

    public int? ReturnBookID { get; set; }
}

/// <summary>
/// StoryAssetID and PlotThreadID are each optional, so within this model an entry may name an
/// asset, a thread, both or neither; KnowledgeStateID is a plain int.
/// </summary>
public sealed class CharacterKnowledgeCreateViewModel
{
    public int SceneID { get; set; }

    public int CharacterID { get; set; }

    public int? StoryAssetID { get; set; }

    public int? PlotThreadID { get; set; }

    public int KnowledgeStateID { get; set; }

    public string? Description { get; set; }

    public int? ReturnProjectID { get; set; }

    public int? ReturnBookID { get; set; }
}

/// <summary>
/// CharacterRelationshipID, both character ids and RelationshipTypeID are all optional, while
/// RelationshipStateID is a plain int, so a state value is always present and defaults to 0.
/// </summary>
public sealed class RelationshipEventCreateViewModel
{
    public int SceneID { get; set; }

    public int? CharacterRelationshipID { get; set; }

    public int? CharacterAID { get; set; }

    public int? CharacterBID { get; set; }

    public int? RelationshipTypeID { get; set; }

    public int RelationshipStateID { get; set; }

    public int? Intensity { get; set; }

    public bool IsKnownToOtherCharacter { get; set; }

    public string? Description { get; set; }

    public int? ReturnProjectID { get; set; }

    public int? ReturnBookID { get; set; }
}

/// <summary>
/// One lane per character; each scene slot lists the appearances for that slot's scene, as an empty
/// list when none are set.
/// </summary>
public sealed class CharacterLaneViewModel
{
    public Character Character { get; set; } = new();

    public IReadOnlyList<CharacterLaneSceneViewModel> SceneSlots { get; set; } = [];
}

public sealed class CharacterLaneSceneViewModel
{
    public Scene Scene { get; set; } = new();

    public IReadOnlyList<SceneCharacter> Appearances { get; set; } = [];
}
