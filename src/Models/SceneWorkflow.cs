namespace PlotLine.Models;

/// <summary>
/// The drafting progress of one scene. It holds a draft status, estimated and actual word counts,
/// drafted and last-worked dates, readiness flags, a blocked flag with a reason and an optional
/// priority.
/// </summary>
public sealed class SceneWorkflow
{
    public int SceneID { get; set; }
    public string DraftStatus { get; set; } = string.Empty;
    public int? EstimatedWordCount { get; set; }
    public int? ActualWordCount { get; set; }
    public DateTime? DraftedDate { get; set; }
    public DateTime? LastWorkedOn { get; set; }
    /// <summary>
    /// The three readiness flags are independent booleans; this class neither makes them exclusive
    /// nor orders them.
    /// </summary>
    public bool ReadyForDraft { get; set; }
    public bool ReadyForRevision { get; set; }
    public bool ReadyForPolish { get; set; }
    public bool IsBlocked { get; set; }
    public string? BlockedReason { get; set; }
    public int? Priority { get; set; }
}
