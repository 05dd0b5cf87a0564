/*
 * Header data for a chapter brief export: book and chapter titles, a decimal chapter number, the
 * revision status, a summary and the optional goal texts.
 */
namespace PlotLine.Models;

public sealed class ExportChapterBriefHeader
{
    public string BookTitle { get; set; } = string.Empty;
    public decimal ChapterNumber { get; set; }
    public string ChapterTitle { get; set; } = string.Empty;
    public string? RevisionStatusName { get; set; }
    public string? Summary { get; set; }
    public string? GoalSummary { get; set; }
    public string? EmotionalGoal { get; set; }
    public string? ReaderTakeaway { get; set; }
    public string? MustInclude { get; set; }
    public string? RisksOrConcerns { get; set; }
}
