/*
 * Form model for creating or editing a plot thread under a plot line, with its validation rules
 * and the dropdown lists the form shows.
 */
using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Mvc.Rendering;
using PlotLine.Models;

namespace PlotLine.ViewModels;

public sealed class PlotThreadEditViewModel
{
    public int PlotThreadID { get; set; }
    public int ProjectID { get; set; }

    [Display(Name = "Plot line")]
    public int PlotLineID { get; set; }

    [Required]
    [StringLength(200)]
    [Display(Name = "Thread title")]
    public string ThreadTitle { get; set; } = string.Empty;

    [Display(Name = "Type")]
    public int ThreadTypeID { get; set; }

    [Display(Name = "Status")]
    public int ThreadStatusID { get; set; }
    /// <summary>
    /// No range attribute bounds Importance, so any int passes model validation.
    /// </summary>
    public int Importance { get; set; }
    public string? Summary { get; set; }

    /// <summary>
    /// The three scene references are nullable, while the plot line, type and status ids are plain
    /// ints that default to 0.
    /// </summary>
    [Display(Name = "Introduced in")]
    public int? IntroducedSceneID { get; set; }

    [Display(Name = "Planned resolution")]
    public int? PlannedResolutionSceneID { get; set; }

    [Display(Name = "Actual resolution")]
    public int? ActualResolutionSceneID { get; set; }

    /// <summary>
    /// Not posted back with the form; refill the project and the lists before redisplaying it.
    /// </summary>
    public Project? Project { get; set; }
    /// <summary>
    /// These lists start empty; refill them with Project before redisplaying.
    /// </summary>
    public IReadOnlyList<SelectListItem> PlotLineOptions { get; set; } = Array.Empty<SelectListItem>();
    public IReadOnlyList<SelectListItem> ThreadTypeOptions { get; set; } = Array.Empty<SelectListItem>();
    public IReadOnlyList<SelectListItem> ThreadStatusOptions { get; set; } = Array.Empty<SelectListItem>();
    public IReadOnlyList<SelectListItem> SceneOptions { get; set; } = Array.Empty<SelectListItem>();
}
