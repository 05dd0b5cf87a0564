/*
 * An imported character. Only Name is non-null by default, and other import records point to
 * characters by name strings.
 */
namespace PlotLine.Models;

public sealed class ImportCharacterDto
{
    public string Name { get; set; } = string.Empty;
    public string? DisplayName { get; set; }
    public string? ShortName { get; set; }
    public string? Role { get; set; }
    public int? Importance { get; set; }
    public string? Description { get; set; }
    public string? Notes { get; set; }
}
