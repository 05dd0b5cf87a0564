namespace PlotLine.Models;

public sealed class SceneDependencyCount
{
}
