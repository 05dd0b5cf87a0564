/*
 * Flat form model for a chapter goal: two integer ids and five nullable text fields, with no
 * validation attributes and no defaults.
 */
namespace PlotLine.ViewModels;

public sealed class ChapterGoalEditViewModel
{
    public int ChapterGoalID { get; set; }
    public int ChapterID { get; set; }
    public string? GoalSummary { get; set; }
    public string? EmotionalGoal { get; set; }
    public string? ReaderTakeaway { get; set; }
    public string? MustInclude { get; set; }
    public string? RisksOrConcerns { get; set; }
}
