/*
 * An imported location. Its parent is given by name rather than by ID, so nesting is expressed
 * through ParentLocationName.
 */
namespace PlotLine.Models;

public sealed class ImportLocationDto
{
    public string Name { get; set; } = string.Empty;
    public string? DisplayName { get; set; }
    public string? Type { get; set; }
    public string? ParentLocationName { get; set; }
    public string? Description { get; set; }
    public string? Notes { get; set; }
}
