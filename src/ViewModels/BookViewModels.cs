/*
 * Models for the book form and the book page. The edit model carries validated input plus its
 * parent project for display; the detail model bundles a book, its project and its chapters.
 */
using System.ComponentModel.DataAnnotations;
using PlotLine.Models;

namespace PlotLine.ViewModels;

public sealed class BookEditViewModel
{
    public int BookID { get; set; }
    public int ProjectID { get; set; }

    [Required]
    [StringLength(200)]
    [Display(Name = "Book title")]
    public string BookTitle { get; set; } = string.Empty;

    /// <summary>
    /// No range check, so zero or negative numbers pass validation.
    /// </summary>
    [Display(Name = "Book number")]
    public int BookNumber { get; set; } = 1;

    public string? Description { get; set; }
    public Project? Project { get; set; }
}

public sealed class BookDetailViewModel
{
    public Project Project { get; set; } = new();
    public Book Book { get; set; } = new();
    /// <summary>
    /// An empty default lets views loop over chapters without a null check.
    /// </summary>
    public IReadOnlyList<Chapter> Chapters { get; set; } = Array.Empty<Chapter>();
}
