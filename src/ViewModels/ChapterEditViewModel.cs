/*
 * Form model for creating or editing a chapter within a book, carrying validated fields and the
 * revision status choices for a dropdown.
 */
using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Mvc.Rendering;
using PlotLine.Models;

namespace PlotLine.ViewModels;

public sealed class ChapterEditViewModel
{
    public int ChapterID { get; set; }
    public int BookID { get; set; }

    /// <summary>
    /// Decimal, so a value such as 2.5 can place a chapter between 2 and 3.
    /// </summary>
    [Display(Name = "Chapter number")]
    public decimal ChapterNumber { get; set; } = 1m;

    [Required]
    [StringLength(200)]
    [Display(Name = "Chapter title")]
    public string ChapterTitle { get; set; } = string.Empty;

    public string? Summary { get; set; }

    [Display(Name = "Revision status")]
    public int RevisionStatusID { get; set; }

    /// <summary>
    /// Options are not posted back with the form, so this list must be refilled before the form is
    /// redisplayed.
    /// </summary>
    public IReadOnlyList<SelectListItem> RevisionStatuses { get; set; } = Array.Empty<SelectListItem>();
    public Book? Book { get; set; }
    public Project? Project { get; set; }
}
