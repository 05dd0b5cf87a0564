using Microsoft.AspNetCore.Mvc.Rendering;
using PlotLine.Models;

namespace PlotLine.ViewModels;

public sealed class PlotLineEditViewModel
{
    public int PlotLineID { get; set; }
    public int ProjectID { get; set; }
    public int? BookID { get; set; }
    public string PlotLineName { get; set; } = string.Empty;
    public int PlotLineTypeID { get; set; }
    public string? Description { get; set; }
    public int? ParentPlotLineID { get; set; }
    public int SortOrder { get; set; }
    public string? Colour { get; set; }
    public bool IsMainPlot { get; set; }
    public bool IsVisibleOnTimeline { get; set; }
    public Project? Project { get; set; }
    public IReadOnlyList<SelectListItem> PlotLineTypes { get; set; } = Array.Empty<SelectListItem>();
    public IReadOnlyList<SelectListItem> BookOptions { get; set; } = Array.Empty<SelectListItem>();
    public IReadOnlyList<SelectListItem> ParentPlotLineOptions { get; set; } = Array.Empty<SelectListItem>();
}
