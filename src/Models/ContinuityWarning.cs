namespace PlotLine.Models;

public sealed class ContinuityWarning
{
    public string WarningTypeName { get; set; } = string.Empty;
    public string SeverityName { get; set; } = string.Empty;
    public string EntityType { get; set; } = string.Empty;
}
