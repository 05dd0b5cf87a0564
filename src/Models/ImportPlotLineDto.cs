namespace PlotLine.Models;

/// <summary>
/// An imported plot line with its threads nested beneath it. Importance is nullable, so an omitted
/// value stays distinct from zero.
/// </summary>
public sealed class ImportPlotLineDto
{
    public string Name { get; set; } = string.Empty;
    public string? DisplayName { get; set; }
    public string? Type { get; set; }
    public int? Importance { get; set; }
    public string? Description { get; set; }
    public string? Notes { get; set; }
    public List<ImportPlotThreadDto> Threads { get; set; } = new();
}
