/*
 * A chapter id paired with a display label.
 */
namespace PlotLine.Models;

public sealed class ChapterOption
{
    public int ChapterID { get; set; }
    public string ChapterLabel { get; set; } = string.Empty;
}
