namespace PlotLine.Models;

public sealed class SceneWarningCount
{
}
