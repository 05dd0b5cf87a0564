/*
 * One imported book, ordered within its series by SeriesOrder, that owns its chapters. The chapter
 * list starts empty rather than null.
 */
namespace PlotLine.Models;

public sealed class ImportBookDto
{
    public string Title { get; set; } = string.Empty;
    public string? Subtitle { get; set; }
    public int SeriesOrder { get; set; }
    public bool DependsOnPreviousBook { get; set; }
    public string? Description { get; set; }
    public string? Notes { get; set; }
    public List<ImportChapterDto> Chapters { get; set; } = new();
}
