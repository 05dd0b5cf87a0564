namespace PlotLine.Models;

public sealed class ScenePurposeLabel
{
}
