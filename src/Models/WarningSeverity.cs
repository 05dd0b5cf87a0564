/*
 * One warning severity row, an ID paired with a name.
 */
namespace PlotLine.Models;

public sealed class WarningSeverity
{
    public int WarningSeverityID { get; set; }
    public string SeverityName { get; set; } = string.Empty;
}
