/*
 * A book in a project, with its number, an optional description and a sort position.
 */
namespace PlotLine.Models;

public sealed class Book
{
    public int BookID { get; set; }
    public int ProjectID { get; set; }
    public string BookTitle { get; set; } = string.Empty;
    public int BookNumber { get; set; }
    public string? Description { get; set; }
    public int SortOrder { get; set; }
}
