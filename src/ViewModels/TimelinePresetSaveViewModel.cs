/*
 * Holds a named preset to save for a project and an optional book, made of its filter plus a
 * visibility string in JSON.
 */
using PlotLine.Models;

namespace PlotLine.ViewModels;

public sealed class TimelinePresetSaveViewModel
{
    public int ProjectID { get; set; }
    public int? BookID { get; set; }
    public string? PresetName { get; set; }
    public string? VisibilityJson { get; set; }
    public TimelineFilterViewModel Filter { get; set; } = new();
}
