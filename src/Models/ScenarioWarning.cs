namespace PlotLine.Models;

/// <summary>
/// One scenario warning, given by its type name, severity name and message text.
/// </summary>
public sealed class ScenarioWarning
{
    public string WarningTypeName { get; set; } = string.Empty;
    public string SeverityName { get; set; } = string.Empty;
    public string Message { get; set; } = string.Empty;
}
