/*
 * Carries a chapter together with its book, project and scene list; every property starts as a
 * fresh object or an empty array.
 */
using PlotLine.Models;

namespace PlotLine.ViewModels;

public sealed class ChapterDetailViewModel
{
    public Project Project { get; set; } = new Project();
    public Book Book { get; set; } = new Book();
    public Chapter Chapter { get; set; } = new Chapter();
    public IReadOnlyList<Scene> Scenes { get; set; } = Array.Empty<Scene>();
}
