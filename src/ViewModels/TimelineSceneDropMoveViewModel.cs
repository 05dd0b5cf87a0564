using PlotLine.Models;

namespace PlotLine.ViewModels;

/// <summary>
/// A scene dropped before or after another scene (AnchorSceneID, Position Before or After), or
/// into a chapter (TargetChapterID, Position Start or End; an empty Position is the start).
/// </summary>
public sealed class TimelineSceneDropMoveViewModel
{
    public int ProjectID { get; set; }
    public int? BookID { get; set; }
    public int SceneID { get; set; }
    public int? AnchorSceneID { get; set; }
    public int? TargetChapterID { get; set; }
    public string? Position { get; set; }
    public int? ReturnSelectedSceneID { get; set; }
}
