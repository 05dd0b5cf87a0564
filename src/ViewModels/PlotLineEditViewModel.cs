/*
 * Form model for creating or editing a plot line, with the validation rules on its fields and the
 * dropdown lists the form shows.
 */
using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Mvc.Rendering;
using PlotLine.Models;

namespace PlotLine.ViewModels;

public sealed class PlotLineEditViewModel
{
    public int PlotLineID { get; set; }
    public int ProjectID { get; set; }

    [Display(Name = "Book")]
    public int? BookID { get; set; }

    /// <summary>
    /// Required and at most 200 characters; it starts empty so a new model never has a null name.
    /// </summary>
    [Required]
    [StringLength(200)]
    [Display(Name = "Plot line name")]
    public string PlotLineName { get; set; } = string.Empty;

    [Display(Name = "Type")]
    public int PlotLineTypeID { get; set; }
    public string? Description { get; set; }

    [Display(Name = "Parent plot line")]
    public int? ParentPlotLineID { get; set; }

    [Display(Name = "Sort order")]
    public int SortOrder { get; set; }
    public string? Colour { get; set; }

    [Display(Name = "Main plot")]
    public bool IsMainPlot { get; set; }

    [Display(Name = "Show on timeline")]
    public bool IsVisibleOnTimeline { get; set; }

    /// <summary>
    /// Not posted back with the form; refill the project and the lists before redisplaying it.
    /// </summary>
    public Project? Project { get; set; }
    /// <summary>
    /// These three lists start empty and, like Project, must be refilled before the form is shown
    /// again.
    /// </summary>
    public IReadOnlyList<SelectListItem> PlotLineTypes { get; set; } = Array.Empty<SelectListItem>();
    public IReadOnlyList<SelectListItem> BookOptions { get; set; } = Array.Empty<SelectListItem>();
    public IReadOnlyList<SelectListItem> ParentPlotLineOptions { get; set; } = Array.Empty<SelectListItem>();
}
