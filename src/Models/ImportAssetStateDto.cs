/*
 * One named state of an imported asset, placed at an optional book, chapter and scene order.
 */
namespace PlotLine.Models;

public sealed class ImportAssetStateDto
{
    public int? BookOrder { get; set; }
    public int? ChapterOrder { get; set; }
    public int? SceneOrder { get; set; }
    public string? StateName { get; set; }
    public string? Description { get; set; }
    public string? Notes { get; set; }
}
