namespace PlotLine.Models;

public sealed class ScenarioComparisonRow
{
}
