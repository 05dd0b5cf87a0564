namespace PlotLine.Models;

public sealed class ScenarioScene
{
}
