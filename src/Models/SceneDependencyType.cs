namespace PlotLine.Models;

public sealed class SceneDependencyType
{
}
