namespace PlotLine.Models;

public sealed class Scenario
{
    public int ProjectID { get; set; }
}
