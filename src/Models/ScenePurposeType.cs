namespace PlotLine.Models;

public sealed class ScenePurposeType
{
}
