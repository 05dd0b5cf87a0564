/*
 * Bundles a chapter, its book, project and goal with workflow scene rows; each default is a fresh
 * object or an empty list, so none is null until reassigned.
 */
using PlotLine.Models;

namespace PlotLine.ViewModels;

public sealed class ChapterWorkflowViewModel
{
    public Project Project { get; set; } = new Project();
    public Book Book { get; set; } = new Book();
    public Chapter Chapter { get; set; } = new Chapter();
    public ChapterGoal Goal { get; set; } = new ChapterGoal();
    public IReadOnlyList<ChapterWorkflowScene> Scenes { get; set; } = Array.Empty<ChapterWorkflowScene>();
}
