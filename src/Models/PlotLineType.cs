namespace PlotLine.Models;

/// <summary>
/// An ID and type-name pair for a plot line type.
/// </summary>
public sealed class PlotLineType
{
    public int PlotLineTypeID { get; set; }
    public string TypeName { get; set; } = string.Empty;
}
