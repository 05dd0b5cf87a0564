/*
 * Defines the models for the scenario screens: a project's scenario list, the create form, a
 * timeline of books, chapters and scenes with warnings, a comparison of moved scenes, and an
 * archived-items listing. ScenarioWarning is shared by the timeline and the comparison. Every
 * collection starts as an empty array, so a view can enumerate it without a null check. Only the
 * create form carries a validation attribute.
 */
using Microsoft.AspNetCore.Mvc.ModelBinding.Validation;
using Microsoft.AspNetCore.Mvc.Rendering;
using PlotLine.Models;

namespace PlotLine.ViewModels;

public sealed class ScenarioListViewModel
{
    public Project Project { get; set; } = new Project();
    public IReadOnlyList<Scenario> Scenarios { get; set; } = Array.Empty<Scenario>();
}

public sealed class ScenarioCreateViewModel
{
    public int ProjectID { get; set; }
    // The controller checks the name itself, so the implicit required check stays out of the way.
    [ValidateNever]
    public string ScenarioName { get; set; } = string.Empty;
    /// <summary>
    /// Nullable, so the create form can post without choosing any of the BookOptions entries.
    /// </summary>
    public int? BookID { get; set; }
    public string? Description { get; set; }
    public IReadOnlyList<SelectListItem> BookOptions { get; set; } = Array.Empty<SelectListItem>();
}

public sealed class ScenarioTimelineViewModel
{
    public Project Project { get; set; } = new Project();
    public Scenario Scenario { get; set; } = new Scenario();
    public IReadOnlyList<Book> Books { get; set; } = Array.Empty<Book>();
    public IReadOnlyList<Chapter> Chapters { get; set; } = Array.Empty<Chapter>();
    public IReadOnlyList<ScenarioScene> Scenes { get; set; } = Array.Empty<ScenarioScene>();
    public IReadOnlyList<ScenarioWarning> Warnings { get; set; } = Array.Empty<ScenarioWarning>();
    public IReadOnlyList<SelectListItem> ChapterOptions { get; set; } = Array.Empty<SelectListItem>();
}

public sealed class ScenarioCompareViewModel
{
    public Project Project { get; set; } = new Project();
    public Scenario Scenario { get; set; } = new Scenario();
    public IReadOnlyList<ScenarioComparisonRow> MovedScenes { get; set; } = Array.Empty<ScenarioComparisonRow>();
    public IReadOnlyList<ScenarioWarning> ScenarioWarnings { get; set; } = Array.Empty<ScenarioWarning>();
}

public sealed class ArchivedItemsViewModel
{
    /// <summary>
    /// Both selections are nullable, so a request may leave either unset; ProjectOptions and
    /// EntityTypeOptions hold the choices offered for them.
    /// </summary>
    public int? ProjectID { get; set; }
    public string? EntityType { get; set; }
    public IReadOnlyList<SelectListItem> ProjectOptions { get; set; } = Array.Empty<SelectListItem>();
    public IReadOnlyList<SelectListItem> EntityTypeOptions { get; set; } = Array.Empty<SelectListItem>();
    public IReadOnlyList<ArchivedItem> Items { get; set; } = Array.Empty<ArchivedItem>();
}
