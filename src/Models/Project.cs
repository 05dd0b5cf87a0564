namespace PlotLine.Models;

/// <summary>
/// A project with a name, an optional description and an archived flag.
/// </summary>
public sealed class Project
{
    public int ProjectID { get; set; }
    public string ProjectName { get; set; } = string.Empty;
    public string? Description { get; set; }
    public bool IsArchived { get; set; }
}
