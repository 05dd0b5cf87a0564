/*
 * The project-level title, description and notes read from an import package.
 */
namespace PlotLine.Models;

public sealed class ImportProjectDto
{
    public string Title { get; set; } = string.Empty;
    public string? Description { get; set; }
    public string? Notes { get; set; }
}
