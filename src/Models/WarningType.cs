/*
 * One warning type row, an ID paired with its name.
 */
namespace PlotLine.Models;

public sealed class WarningType
{
    public int WarningTypeID { get; set; }
    public string TypeName { get; set; } = string.Empty;
}
