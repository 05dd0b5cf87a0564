/*
 * Optional name-to-name maps for characters and for locations; either map may be null.
 */
namespace PlotLine.Models;

public sealed class ImportAliasesDto
{
    public Dictionary<string, string>? Characters { get; set; }
    public Dictionary<string, string>? Locations { get; set; }
}
