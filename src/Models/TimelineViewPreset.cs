/*
 * A saved timeline view for a project, optionally limited to one book: its name, filter and
 * visibility strings, and an optional focus.
 */
namespace PlotLine.Models;

public sealed class TimelineViewPreset
{
    public int TimelineViewPresetID { get; set; }
    public int ProjectID { get; set; }
    public int? BookID { get; set; }
    public string PresetName { get; set; } = string.Empty;
    public string FilterJson { get; set; } = string.Empty;
    public string? VisibilityJson { get; set; }
    public string? FocusType { get; set; }
    public int? FocusID { get; set; }
}
