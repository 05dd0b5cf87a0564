/*
 * Data for one project's location list and its location edit form. The edit model requires a name
 * of at most 200 characters and offers option lists for choosing a parent location and a location
 * type.
 */
using Microsoft.AspNetCore.Mvc.Rendering;
using System.ComponentModel.DataAnnotations;
using PlotLine.Models;

namespace PlotLine.ViewModels;

public sealed class LocationListViewModel
{
    public Project Project { get; set; } = new();

    public IReadOnlyList<LocationItem> Locations { get; set; } = [];

    public IReadOnlyList<SelectListItem> RelationshipTypeOptions { get; set; } = [];
}

public sealed class LocationEditViewModel
{
    public int LocationID { get; set; }

    public int ProjectID { get; set; }

    /// <summary>
    /// Nullable, so a location may have no parent.
    /// </summary>
    public int? ParentLocationID { get; set; }

    [Display(Name = "Location type")]
    public int? LocationTypeID { get; set; }

    [Display(Name = "Location name")]
    [Required]
    [StringLength(200)]
    public string LocationName { get; set; } = string.Empty;

    public string? Description { get; set; }

    [Display(Name = "Show in Quick Add Bar")]
    public bool ShowInQuickAddBar { get; set; }

    public Project? Project { get; set; }

    public IReadOnlyList<SelectListItem> ParentLocationOptions { get; set; } = [];

    public IReadOnlyList<SelectListItem> LocationTypeOptions { get; set; } = [];
}
