/*
 * Models for the project form and the project page. The edit model holds validated input plus the
 * preset choices for a dropdown, defaulting to the "Custom" key; the detail model pairs a project
 * with its books.
 */
using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Mvc.Rendering;
using PlotLine.Models;

namespace PlotLine.ViewModels;

public sealed class ProjectEditViewModel
{
    public int ProjectID { get; set; }

    [Required]
    [StringLength(200)]
    [Display(Name = "Project / Series name")]
    public string ProjectName { get; set; } = string.Empty;

    [Display(Name = "Genre / Metric Preset")]
    public string GenreMetricPresetKey { get; set; } = "Custom";

    /// <summary>
    /// Like any select list, this is not posted back and has to be rebuilt when the form is shown
    /// again.
    /// </summary>
    public IReadOnlyList<SelectListItem> GenreMetricPresetOptions { get; set; } = Array.Empty<SelectListItem>();
    public string? Description { get; set; }
}

public sealed class ProjectDetailViewModel
{
    public Project Project { get; set; } = new();
    /// <summary>
    /// Defaults to an empty array so the view can list books without a null check.
    /// </summary>
    public IReadOnlyList<Book> Books { get; set; } = Array.Empty<Book>();
}
