/*
 * One scene's row in a chapter workflow: status names, word counts, the date last worked on,
 * blocking and priority, plus counts of open warnings, checklist items and notes.
 */
namespace PlotLine.Models;

public sealed class ChapterWorkflowScene
{
    public int SceneID { get; set; }
    public decimal SceneNumber { get; set; }
    public string SceneTitle { get; set; } = string.Empty;
    public string RevisionStatusName { get; set; } = string.Empty;
    public string DraftStatus { get; set; } = string.Empty;
    /// <summary>
    /// The estimated and actual word counts are both nullable, so either one can be missing on its
    /// own.
    /// </summary>
    public int? EstimatedWordCount { get; set; }
    public int? ActualWordCount { get; set; }
    public DateTime? LastWorkedOn { get; set; }
    public string? ReadyFor { get; set; }
    public bool IsBlocked { get; set; }
    public string? BlockedReason { get; set; }
    public int? Priority { get; set; }
    public int OpenWarningCount { get; set; }
    public int OpenChecklistCount { get; set; }
    public int OpenNoteCount { get; set; }
}
