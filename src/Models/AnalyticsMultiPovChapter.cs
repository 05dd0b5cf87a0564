/*
 * A chapter with its POV count and, optionally, the POV names held as one string.
 */
namespace PlotLine.Models;

public sealed class AnalyticsMultiPovChapter
{
    public int ChapterID { get; set; }
    public string ChapterLabel { get; set; } = string.Empty;
    public int PovCount { get; set; }
    public string? PovNames { get; set; }
}
