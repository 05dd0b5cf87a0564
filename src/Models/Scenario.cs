namespace PlotLine.Models;

/// <summary>
/// A named scenario in a project, optionally for one book. It records the dates it was created,
/// last validated and applied, and a warning count.
/// </summary>
public sealed class Scenario
{
    public int ScenarioID { get; set; }
    public int ProjectID { get; set; }
    public string? BookTitle { get; set; }
    public string ScenarioName { get; set; } = string.Empty;
    public string? Description { get; set; }
    public DateTime CreatedDate { get; set; }
    /// <summary>
    /// The validated and applied dates are nullable, so a scenario that has never been validated or
    /// applied holds null rather than a placeholder date.
    /// </summary>
    public DateTime? LastValidatedDate { get; set; }
    public DateTime? AppliedDate { get; set; }
    public int WarningCount { get; set; }
}
