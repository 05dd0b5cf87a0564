namespace PlotLine.Models;

/// <summary>
/// A plot thread within a plot line. It has a type, a status, an importance and an optional
/// summary, and it links to the scenes where it is introduced, where it is planned to resolve and
/// where it actually resolves.
/// </summary>
public sealed class PlotThread
{
    public int PlotThreadID { get; set; }
    public int PlotLineID { get; set; }
    public int ProjectID { get; set; }
    public string ThreadTitle { get; set; } = string.Empty;
    public int ThreadTypeID { get; set; }
    public int ThreadStatusID { get; set; }
    public int Importance { get; set; }
    public string? Summary { get; set; }
    /// <summary>
    /// All three scene links are nullable, so a thread may have none of them set, or a planned
    /// resolution scene without an actual one.
    /// </summary>
    public int? IntroducedSceneID { get; set; }
    public int? PlannedResolutionSceneID { get; set; }
    public int? ActualResolutionSceneID { get; set; }
    /// <summary>
    /// The three name fields and EventCount are carried beside the IDs and are not derived within
    /// this class.
    /// </summary>
    public string? PlotLineName { get; set; }
    public string? ThreadTypeName { get; set; }
    public string? ThreadStatusName { get; set; }
    public int EventCount { get; set; }
}
