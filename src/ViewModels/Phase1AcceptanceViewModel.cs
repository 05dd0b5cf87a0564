/*
 * Carries an optional chosen project, the options to pick one from, and its checklist items; both
 * lists start empty rather than null.
 */
using Microsoft.AspNetCore.Mvc.Rendering;
using PlotLine.Models;

namespace PlotLine.ViewModels;

public sealed class Phase1AcceptanceViewModel
{
    public int? ProjectID { get; set; }
    public string? ProjectName { get; set; }
    public IReadOnlyList<SelectListItem> ProjectOptions { get; set; } = Array.Empty<SelectListItem>();
    public IReadOnlyList<Phase1AcceptanceChecklistItem> Items { get; set; } = Array.Empty<Phase1AcceptanceChecklistItem>();
}
