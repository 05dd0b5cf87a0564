namespace PlotLine.Models;

/// <summary>
/// A scene within a chapter. It holds the scene's number and sort order, its timing and time
/// confidence, its purpose and outcome notes, its revision status, its primary location, its POV
/// character, the purpose types chosen for it and its metric values.
/// </summary>
public sealed class Scene
{
    public int SceneID { get; set; }
    public int ChapterID { get; set; }
    /// <summary>
    /// SceneNumber is a decimal, so a value such as 2.5 can sit between scenes 2 and 3. SortOrder
    /// is a separate int.
    /// </summary>
    public decimal SceneNumber { get; set; }
    public string SceneTitle { get; set; } = string.Empty;
    public string? Summary { get; set; }
    public int TimeModeID { get; set; }
    /// <summary>
    /// Timing can be given as start and end times, as a duration with a unit, or as relative text.
    /// All of these are optional, and this class enforces no link between them.
    /// </summary>
    public DateTime? StartDateTime { get; set; }
    public DateTime? EndDateTime { get; set; }
    public decimal? DurationAmount { get; set; }
    public int? DurationUnitID { get; set; }
    public string? RelativeTimeText { get; set; }
    public int TimeConfidenceID { get; set; }
    public string? ScenePurposeNotes { get; set; }
    public string? SceneOutcomeNotes { get; set; }
    public int RevisionStatusID { get; set; }
    public int? PrimaryLocationID { get; set; }
    public int? POVCharacterID { get; set; }
    public int SortOrder { get; set; }
    /// <summary>
    /// The selected purposes and the metric values start as empty lists, so a new scene never has
    /// them null.
    /// </summary>
    public List<int> SelectedPurposeTypeIds { get; set; } = new();
    public List<SceneMetricValue> Metrics { get; set; } = new();
}
