/*
 * Defines the scene edit page model and the smaller form models posted from it for workflow,
 * notes, checklist items and attachments. SceneEditViewModel holds the scene's own fields, which
 * carry the validation and display labels. It also holds read-only lists of related records, each
 * paired with a default-constructed New… model for adding one more, and many option lists for
 * dropdowns. Chapter, Book and Project start as null! and skip validation, so whatever builds the
 * page must assign them. The sub-form models repeat SceneID and the ReturnProjectID/ReturnBookID
 * pair.
 */
using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Mvc.ModelBinding.Validation;
using Microsoft.AspNetCore.Mvc.Rendering;
using PlotLine.Models;

namespace PlotLine.ViewModels;

public sealed class SceneEditViewModel
{
    /// <summary>
    /// Plain ints, so a new model has SceneID 0 and a value missing from the post stays 0.
    /// </summary>
    public int SceneID { get; set; }
    public int ChapterID { get; set; }

    /// <summary>
    /// Decimal with a default of 1, so a fresh model starts at scene 1, and numbers between whole
    /// scenes such as 1.5 are representable.
    /// </summary>
    [Display(Name = "Scene number")]
    public decimal SceneNumber { get; set; } = 1;

    /// <summary>
    /// Required plus a 200-character limit: an empty title, or one of 201 characters, leaves the
    /// model state invalid. The Display name is the label shown in the error message.
    /// </summary>
    [Required]
    [StringLength(200)]
    [Display(Name = "Scene title")]
    public string SceneTitle { get; set; } = string.Empty;

    public string? Summary { get; set; }

    /// <summary>
    /// TimeModeID and TimeConfidenceID are non-nullable ints, while the start, end, duration and
    /// relative text below are all optional, so any of those may be left empty.
    /// </summary>
    [Display(Name = "Time mode")]
    public int TimeModeID { get; set; }

    [Display(Name = "Start date/time")]
    public DateTime? StartDateTime { get; set; }

    [Display(Name = "End date/time")]
    public DateTime? EndDateTime { get; set; }

    /// <summary>
    /// Amount and unit are separate nullable values; nothing here requires one to be set when the
    /// other is.
    /// </summary>
    [Display(Name = "Duration")]
    public decimal? DurationAmount { get; set; }

    [Display(Name = "Duration unit")]
    public int? DurationUnitID { get; set; }

    [Display(Name = "Relative time")]
    public string? RelativeTimeText { get; set; }

    [Display(Name = "Time confidence")]
    public int TimeConfidenceID { get; set; }

    [Display(Name = "Purpose notes")]
    public string? ScenePurposeNotes { get; set; }

    [Display(Name = "Outcome notes")]
    public string? SceneOutcomeNotes { get; set; }

    /// <summary>
    /// Non-nullable int with no initializer, so it is 0 unless the form posts a value.
    /// </summary>
    [Display(Name = "Revision status")]
    public int RevisionStatusID { get; set; }

    [Display(Name = "Primary location")]
    public int? PrimaryLocationID { get; set; }

    /// <summary>
    /// Starts as an empty mutable list, so a new scene has no purposes selected and posted ids can
    /// be added to it.
    /// </summary>
    [Display(Name = "Scene purposes")]
    public List<int> SelectedPurposeTypeIds { get; set; } = new List<int>();

    /// <summary>
    /// Both return ids are nullable and ReturnToTimeline defaults to false; the note, checklist,
    /// attachment and workflow forms below carry the same id pair.
    /// </summary>
    public int? ReturnProjectID { get; set; }
    public int? ReturnBookID { get; set; }
    public bool ReturnToTimeline { get; set; }

    /// <summary>
    /// These context objects are set to null! rather than new instances, and ValidateNever keeps
    /// model validation from checking them. Dereferencing them before they are assigned throws a
    /// NullReferenceException.
    /// </summary>
    [ValidateNever]
    public Chapter Chapter { get; set; } = null!;
    [ValidateNever]
    public Book Book { get; set; } = null!;
    [ValidateNever]
    public Project Project { get; set; } = null!;
    /// <summary>
    /// A mutable List, unlike the IReadOnlyList display collections, so entries can be added or
    /// replaced in place.
    /// </summary>
    public List<SceneMetricInputViewModel> Metrics { get; set; } = new List<SceneMetricInputViewModel>();
    /// <summary>
    /// Each list of existing records is paired with a New… model, for example ThreadEvents with
    /// NewThreadEvent and AssetEvents with NewAssetEvent. The New… models start constructed, so the
    /// add forms can bind to them without null checks.
    /// </summary>
    public IReadOnlyList<ThreadEvent> ThreadEvents { get; set; } = Array.Empty<ThreadEvent>();
    public ThreadEventCreateViewModel NewThreadEvent { get; set; } = new ThreadEventCreateViewModel();
    public IReadOnlyList<AssetEvent> AssetEvents { get; set; } = Array.Empty<AssetEvent>();
    public IReadOnlyList<AssetCustodyEvent> AssetCustodyEvents { get; set; } = Array.Empty<AssetCustodyEvent>();
    public IReadOnlyList<SceneAssetLocation> SceneAssetLocations { get; set; } = Array.Empty<SceneAssetLocation>();
    public AssetEventCreateViewModel NewAssetEvent { get; set; } = new AssetEventCreateViewModel();
    public AssetCustodyCreateViewModel NewAssetCustodyEvent { get; set; } = new AssetCustodyCreateViewModel();
    public SceneAssetLocationCreateViewModel NewSceneAssetLocation { get; set; } = new SceneAssetLocationCreateViewModel();
    public IReadOnlyList<SceneCharacter> SceneCharacters { get; set; } = Array.Empty<SceneCharacter>();
    public IReadOnlyList<CharacterAttributeEvent> CharacterAttributeEvents { get; set; } = Array.Empty<CharacterAttributeEvent>();
    public IReadOnlyList<CharacterKnowledgeItem> CharacterKnowledge { get; set; } = Array.Empty<CharacterKnowledgeItem>();
    public IReadOnlyList<RelationshipEvent> RelationshipEvents { get; set; } = Array.Empty<RelationshipEvent>();
    public SceneCharacterCreateViewModel NewSceneCharacter { get; set; } = new SceneCharacterCreateViewModel();
    public CharacterAttributeEventCreateViewModel NewCharacterAttributeEvent { get; set; } = new CharacterAttributeEventCreateViewModel();
    public CharacterKnowledgeCreateViewModel NewCharacterKnowledge { get; set; } = new CharacterKnowledgeCreateViewModel();
    public RelationshipEventCreateViewModel NewRelationshipEvent { get; set; } = new RelationshipEventCreateViewModel();

    /// <summary>
    /// Dropdown sources. Each defaults to an empty array, so an option list that is never filled
    /// stays empty instead of null.
    /// </summary>
    public IReadOnlyList<SelectListItem> PlotLineOptions { get; set; } = Array.Empty<SelectListItem>();
    public IReadOnlyList<SelectListItem> PlotThreadOptions { get; set; } = Array.Empty<SelectListItem>();
    public IReadOnlyList<SelectListItem> ThreadTypeOptions { get; set; } = Array.Empty<SelectListItem>();
    public IReadOnlyList<SelectListItem> ThreadEventTypeOptions { get; set; } = Array.Empty<SelectListItem>();
    public IReadOnlyList<SelectListItem> AssetOptions { get; set; } = Array.Empty<SelectListItem>();
    public IReadOnlyList<SelectListItem> AssetKindOptions { get; set; } = Array.Empty<SelectListItem>();
    public IReadOnlyList<SelectListItem> AssetStateOptions { get; set; } = Array.Empty<SelectListItem>();
    public IReadOnlyList<SelectListItem> AssetEventTypeOptions { get; set; } = Array.Empty<SelectListItem>();
    public IReadOnlyList<SelectListItem> AssetCustodyEventTypeOptions { get; set; } = Array.Empty<SelectListItem>();
    public IReadOnlyList<SelectListItem> CustodyRoleOptions { get; set; } = Array.Empty<SelectListItem>();
    public IReadOnlyList<SelectListItem> CharacterOptions { get; set; } = Array.Empty<SelectListItem>();
    public IReadOnlyList<SelectListItem> CharacterRoleOptions { get; set; } = Array.Empty<SelectListItem>();
    public IReadOnlyList<SelectListItem> PresenceTypeOptions { get; set; } = Array.Empty<SelectListItem>();
    public IReadOnlyList<SelectListItem> CharacterAttributeTypeOptions { get; set; } = Array.Empty<SelectListItem>();
    public IReadOnlyList<SelectListItem> KnowledgeStateOptions { get; set; } = Array.Empty<SelectListItem>();
    public IReadOnlyList<SelectListItem> RelationshipOptions { get; set; } = Array.Empty<SelectListItem>();
    public IReadOnlyList<SelectListItem> RelationshipTypeOptions { get; set; } = Array.Empty<SelectListItem>();
    public IReadOnlyList<SelectListItem> RelationshipStateOptions { get; set; } = Array.Empty<SelectListItem>();
    public IReadOnlyList<SelectListItem> LocationOptions { get; set; } = Array.Empty<SelectListItem>();
    public IReadOnlyList<SelectListItem> SceneOptions { get; set; } = Array.Empty<SelectListItem>();
    public IReadOnlyList<SelectListItem> ChapterOptions { get; set; } = Array.Empty<SelectListItem>();
    public IReadOnlyList<SelectListItem> SceneDependencyTypeOptions { get; set; } = Array.Empty<SelectListItem>();
    /// <summary>
    /// Messages and warnings default to empty, so an empty list simply means there is nothing to
    /// show.
    /// </summary>
    public IReadOnlyList<string> AssetDependencyMessages { get; set; } = Array.Empty<string>();
    public IReadOnlyList<string> LocationConsistencyMessages { get; set; } = Array.Empty<string>();
    public IReadOnlyList<ContinuityWarning> Warnings { get; set; } = Array.Empty<ContinuityWarning>();
    /// <summary>
    /// The same SceneDependency type in two directions: records this scene needs, and records that
    /// need this scene. NewDependency is the matching add form.
    /// </summary>
    public IReadOnlyList<SceneDependency> DependenciesThisSceneNeeds { get; set; } = Array.Empty<SceneDependency>();
    public IReadOnlyList<SceneDependency> DependenciesNeedingThisScene { get; set; } = Array.Empty<SceneDependency>();
    public SceneDependencyCreateViewModel NewDependency { get; set; } = new SceneDependencyCreateViewModel();
    /// <summary>
    /// MoveRequest and Workflow start as fresh instances, so neither is null by default.
    /// </summary>
    public SceneMoveRequestViewModel MoveRequest { get; set; } = new SceneMoveRequestViewModel();
    public SceneWorkflow Workflow { get; set; } = new SceneWorkflow();
    public IReadOnlyList<SceneNote> Notes { get; set; } = Array.Empty<SceneNote>();
    public IReadOnlyList<SceneChecklistItem> ChecklistItems { get; set; } = Array.Empty<SceneChecklistItem>();
    public IReadOnlyList<SceneAttachment> Attachments { get; set; } = Array.Empty<SceneAttachment>();
    public SceneNoteEditViewModel NewNote { get; set; } = new SceneNoteEditViewModel();
    public SceneChecklistItemEditViewModel NewChecklistItem { get; set; } = new SceneChecklistItemEditViewModel();
    public SceneAttachmentEditViewModel NewAttachment { get; set; } = new SceneAttachmentEditViewModel();
    public IReadOnlyList<SelectListItem> SceneNoteTypeOptions { get; set; } = Array.Empty<SelectListItem>();
    public IReadOnlyList<SelectListItem> SceneAttachmentTypeOptions { get; set; } = Array.Empty<SelectListItem>();

    public IReadOnlyList<SelectListItem> DraftStatusOptions { get; set; } = Array.Empty<SelectListItem>();
    public IReadOnlyList<SelectListItem> RevisionStatuses { get; set; } = Array.Empty<SelectListItem>();
    public IReadOnlyList<SelectListItem> TimeModes { get; set; } = Array.Empty<SelectListItem>();
    public IReadOnlyList<SelectListItem> DurationUnits { get; set; } = Array.Empty<SelectListItem>();
    public IReadOnlyList<SelectListItem> TimeConfidences { get; set; } = Array.Empty<SelectListItem>();
    /// <summary>
    /// Holds full ScenePurposeType models rather than SelectListItems, unlike the other choice
    /// lists here.
    /// </summary>
    public IReadOnlyList<ScenePurposeType> ScenePurposeTypes { get; set; } = Array.Empty<ScenePurposeType>();
}

/// <summary>
/// DraftStatus is a string rather than an id and stays "Planned" when the post omits it.
/// </summary>
public sealed class SceneWorkflowEditViewModel
{
    public int SceneID { get; set; }
    public string DraftStatus { get; set; } = "Planned";
    public int? ReturnProjectID { get; set; }
    public int? ReturnBookID { get; set; }
    public int? EstimatedWordCount { get; set; }
    public int? ActualWordCount { get; set; }
    public DateTime? DraftedDate { get; set; }
    public DateTime? LastWorkedOn { get; set; }
    /// <summary>
    /// The three Ready flags and IsBlocked are separate bools, all false by default. The counts,
    /// dates and Priority are nullable, so any of them may be left blank.
    /// </summary>
    public bool ReadyForDraft { get; set; }
    public bool ReadyForRevision { get; set; }
    public bool ReadyForPolish { get; set; }
    public bool IsBlocked { get; set; }
    public string? BlockedReason { get; set; }
    public int? Priority { get; set; }
}

/// <summary>
/// NoteText is non-nullable with an empty default. Under the implicit required check mentioned in
/// the scenario models, an empty post fails validation, while NoteTitle and SortOrder may be
/// omitted.
/// </summary>
public sealed class SceneNoteEditViewModel
{
    public int SceneNoteID { get; set; }
    public int SceneID { get; set; }
    public int? ReturnProjectID { get; set; }
    public int? ReturnBookID { get; set; }
    public int SceneNoteTypeID { get; set; }
    public string? NoteTitle { get; set; }
    public string NoteText { get; set; } = string.Empty;
    public int? SortOrder { get; set; }
    public bool IsPinned { get; set; }
    public bool IsResolved { get; set; }
}

/// <summary>
/// ItemText follows the same non-nullable rule as NoteText, and IsCompleted defaults to false.
/// </summary>
public sealed class SceneChecklistItemEditViewModel
{
    public int SceneChecklistItemID { get; set; }
    public int SceneID { get; set; }
    public int? ReturnProjectID { get; set; }
    public int? ReturnBookID { get; set; }
    public string ItemText { get; set; } = string.Empty;
    public bool IsCompleted { get; set; }
    public int? SortOrder { get; set; }
}

/// <summary>
/// FilePath, ExternalUrl and UploadedFile are all nullable, and nothing here requires exactly one
/// of them. UploadedFile binds only when the form is posted as multipart/form-data.
/// </summary>
public sealed class SceneAttachmentEditViewModel
{
    public int SceneAttachmentID { get; set; }
    public int SceneID { get; set; }
    public int? ReturnProjectID { get; set; }
    public int? ReturnBookID { get; set; }
    public int SceneAttachmentTypeID { get; set; }
    public string? FilePath { get; set; }
    public string? ExternalUrl { get; set; }
    public string Title { get; set; } = string.Empty;
    public string? Notes { get; set; }
    public Microsoft.AspNetCore.Http.IFormFile? UploadedFile { get; set; }
}
