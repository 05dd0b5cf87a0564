namespace PlotLine.Models;

/// <summary>
/// Describes a proposed scene move. It gives the scene's current chapter and number, the target
/// book and chapter, the requested position, the resulting new position, the number of scenes
/// shifted, whether the move crosses books and how many dependency conflicts it causes.
/// </summary>
public sealed class SceneMovePreview
{
    public string SceneTitle { get; set; } = string.Empty;
    public int ProjectID { get; set; }
    public string CurrentChapterLabel { get; set; } = string.Empty;
    public decimal CurrentSceneNumber { get; set; }
    public int TargetBookID { get; set; }
    public string TargetChapterLabel { get; set; } = string.Empty;
    public string Position { get; set; } = string.Empty;
    public int NewPosition { get; set; }
    public int ScenesShifted { get; set; }
    public bool IsCrossBook { get; set; }
    public int DependencyConflictCount { get; set; }
}
