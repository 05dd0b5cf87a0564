using PlotLine.Models;

namespace PlotLine.ViewModels;

/// <summary>
/// What the timeline shows, bound from the query string. Every id is optional; ranges run from
/// the first to the last chapter or scene in story order.
/// </summary>
public sealed class TimelineFilterViewModel
{
    public int ProjectID { get; set; }
    public int? BookID { get; set; }
    public int? SelectedSceneID { get; set; }
    public int? ChapterFromID { get; set; }
    public int? ChapterToID { get; set; }
    public int? SceneFromID { get; set; }
    public int? SceneToID { get; set; }
    public int? PlotLineID { get; set; }
    public int? PlotThreadID { get; set; }
    public int? StoryAssetID { get; set; }
    public int? CharacterID { get; set; }
    public int? LocationID { get; set; }
    public int? WarningSeverityID { get; set; }
    public int? WarningTypeID { get; set; }
    public int? RevisionStatusID { get; set; }
    public int? ScenePurposeTypeID { get; set; }
    public int? POVCharacterID { get; set; }
    public string? FocusType { get; set; }
    public int? FocusID { get; set; }
    public bool ShowWarningsOnly { get; set; }
    public bool IncludeDismissedWarnings { get; set; }
    public bool IncludeIntentionalWarnings { get; set; }
}
