namespace PlotLine.Models;

/// <summary>
/// An imported plot thread whose type and status are given as text. Its events are nested in a list
/// that starts empty.
/// </summary>
public sealed class ImportPlotThreadDto
{
    public string Name { get; set; } = string.Empty;
    public string? DisplayName { get; set; }
    public string? Type { get; set; }
    public string? Status { get; set; }
    public int? Importance { get; set; }
    public string? Description { get; set; }
    public string? Notes { get; set; }
    public List<ImportThreadEventDto> Events { get; set; } = new();
}
