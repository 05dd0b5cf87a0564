namespace PlotLine.Models;

public sealed class ScenarioWarning
{
}
