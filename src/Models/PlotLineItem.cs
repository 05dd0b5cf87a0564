namespace PlotLine.Models;

/// <summary>
/// A plot line in a project, optionally tied to one book and to a parent plot line. It carries a
/// sort order, a colour, a main-plot flag and timeline visibility.
/// </summary>
public sealed class PlotLineItem
{
    public int PlotLineID { get; set; }
    public int ProjectID { get; set; }
    public int? BookID { get; set; }
    public string PlotLineName { get; set; } = string.Empty;
    public int PlotLineTypeID { get; set; }
    /// <summary>
    /// PlotLineTypeName is a nullable text copy kept beside PlotLineTypeID, and nothing in this
    /// class keeps the two in step.
    /// </summary>
    public string? PlotLineTypeName { get; set; }
    public string? Description { get; set; }
    public int? ParentPlotLineID { get; set; }
    public int SortOrder { get; set; }
    public string? Colour { get; set; }
    public bool IsMainPlot { get; set; }
    public bool IsVisibleOnTimeline { get; set; }
}
