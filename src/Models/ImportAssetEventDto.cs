/*
 * One event in an imported asset's history. It is placed by nullable book, chapter and scene order
 * numbers and links to a character and a location by name.
 */
namespace PlotLine.Models;

public sealed class ImportAssetEventDto
{
    public int? BookOrder { get; set; }
    public int? ChapterOrder { get; set; }
    public int? SceneOrder { get; set; }
    public string? EventType { get; set; }
    public string? Title { get; set; }
    public string? Summary { get; set; }
    public string? CharacterName { get; set; }
    public string? LocationName { get; set; }
    public string? Notes { get; set; }
}
