/*
 * Optional planning texts for one chapter, keyed by ChapterID.
 */
namespace PlotLine.Models;

public sealed class ChapterGoal
{
    public int ChapterID { get; set; }
    public string? GoalSummary { get; set; }
    public string? EmotionalGoal { get; set; }
    public string? ReaderTakeaway { get; set; }
    public string? MustInclude { get; set; }
    public string? RisksOrConcerns { get; set; }
}
