/*
 * The header block for one scene's export brief. It gives the scene's book, chapter and scene
 * position, then POV, location, time, revision and workflow fields, with an optional summary and
 * optional notes.
 */
namespace PlotLine.Models;

public sealed class ExportSceneBriefHeader
{
    public string BookTitle { get; set; } = string.Empty;
    public decimal ChapterNumber { get; set; }
    public decimal SceneNumber { get; set; }
    public string SceneTitle { get; set; } = string.Empty;
    public string? PovCharacterName { get; set; }
    public string? LocationPath { get; set; }
    public string? TimeLabel { get; set; }
    public string? RevisionStatusName { get; set; }
    public string? DraftStatus { get; set; }
    /// <summary>
    /// Priority is nullable, so an unset priority stays distinct from zero. BlockedReason is a
    /// separate text field that is not tied to IsBlocked by this class.
    /// </summary>
    public int? Priority { get; set; }
    public bool IsBlocked { get; set; }
    public string? BlockedReason { get; set; }
    public string? Summary { get; set; }
    public string? ScenePurposeNotes { get; set; }
    public string? SceneOutcomeNotes { get; set; }
}
