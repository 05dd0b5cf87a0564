/*
 * Describes moving one scene into a target chapter at a string-coded position, which defaults to
 * End, with optional scene renumbering.
 */
using PlotLine.Models;

namespace PlotLine.ViewModels;

public sealed class SceneMoveRequestViewModel
{
    public int SceneID { get; set; }

    public int TargetChapterID { get; set; }

    public string Position { get; set; } = "End";

    public bool RenumberScenes { get; set; }

    public int? ReturnProjectID { get; set; }

    public int? ReturnBookID { get; set; }
}
