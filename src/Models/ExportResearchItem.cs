/*
 * One research entry for export, placed by book title and decimal chapter and scene numbers. Title
 * is the only property that is non-null by default.
 */
namespace PlotLine.Models;

public sealed class ExportResearchItem
{
    public string? BookTitle { get; set; }
    public decimal ChapterNumber { get; set; }
    public decimal SceneNumber { get; set; }
    public string? Topic { get; set; }
    public string Title { get; set; } = string.Empty;
    public string? Detail { get; set; }
    public string? Reference { get; set; }
}
