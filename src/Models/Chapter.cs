/*
 * A chapter in a book. ChapterNumber is a decimal, so a value such as 2.5 can be held, and
 * SortOrder is stored separately from it.
 */
namespace PlotLine.Models;

public sealed class Chapter
{
    public int ChapterID { get; set; }
    public int BookID { get; set; }
    public decimal ChapterNumber { get; set; }
    public string ChapterTitle { get; set; } = string.Empty;
    public string? Summary { get; set; }
    public int RevisionStatusID { get; set; }
    public int SortOrder { get; set; }
}
