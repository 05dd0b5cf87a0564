namespace PlotLine.Models;

/// <summary>
/// A location in a project, nested under an optional parent location and flagged for the quick-add
/// bar.
/// </summary>
public sealed class LocationItem
{
    public int LocationID { get; set; }
    public int ProjectID { get; set; }
    public int? ParentLocationID { get; set; }
    public string LocationName { get; set; } = string.Empty;
    public int? LocationTypeID { get; set; }
    public string? Description { get; set; }
    public bool ShowInQuickAddBar { get; set; }
    /// <summary>
    /// Depth is held as a plain value, and nothing in this class keeps it in step with
    /// ParentLocationID.
    /// </summary>
    public int Depth { get; set; }
}
