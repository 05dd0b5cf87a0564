namespace PlotLine.Models;

public sealed class SceneNoteType
{
}
