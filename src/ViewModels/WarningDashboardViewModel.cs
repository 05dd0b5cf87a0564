/*
 * Holds the warning dashboard: the project, optional book, scene, type, severity and entity-type
 * filters, two include flags, the last validation summary if there is one, dropdown options, the
 * warning list, and counts keyed by string.
 */
using Microsoft.AspNetCore.Mvc.Rendering;
using PlotLine.Models;

namespace PlotLine.ViewModels;

public sealed class WarningDashboardViewModel
{
    public Project Project { get; set; } = new();

    public int? BookID { get; set; }

    public int? SceneID { get; set; }

    public int? WarningTypeID { get; set; }

    public int? WarningSeverityID { get; set; }

    public string? EntityType { get; set; }

    public bool IncludeDismissed { get; set; }

    public bool IncludeIntentional { get; set; }

    public ContinuityValidationSummary? LastValidationSummary { get; set; }

    public IReadOnlyList<SelectListItem> BookOptions { get; set; } = [];

    public IReadOnlyList<SelectListItem> WarningTypeOptions { get; set; } = [];

    public IReadOnlyList<SelectListItem> SeverityOptions { get; set; } = [];

    public IReadOnlyList<SelectListItem> EntityTypeOptions { get; set; } = [];

    public IReadOnlyList<ContinuityWarning> Warnings { get; set; } = [];

    /// <summary>
    /// Starts as an empty dictionary behind a read-only interface. Its indexer throws on an absent
    /// key, so TryGetValue fits lookups that may miss.
    /// </summary>
    public IReadOnlyDictionary<string, int> CountsBySeverity { get; set; } = new Dictionary<string, int>();

    public IReadOnlyDictionary<string, int> CountsByType { get; set; } = new Dictionary<string, int>();
}
