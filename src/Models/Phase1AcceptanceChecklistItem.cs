namespace PlotLine.Models;

/// <summary>
/// One pass-or-fail check within an area, with optional detail text.
/// </summary>
public sealed class Phase1AcceptanceChecklistItem
{
    public string Area { get; set; } = string.Empty;
    public string CheckName { get; set; } = string.Empty;
    public bool IsPassed { get; set; }
    public string? Detail { get; set; }
}
