namespace PlotLine.Models;

public sealed class SceneMovePreview
{
}
