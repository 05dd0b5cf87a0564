namespace PlotLine.Models;

public sealed class ContinuityValidationSummary
{
    public int WarningCount { get; set; }
}
