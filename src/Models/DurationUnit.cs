/*
 * The id and name of one duration unit.
 */
namespace PlotLine.Models;

public sealed class DurationUnit
{
    public int DurationUnitID { get; set; }
    public string UnitName { get; set; } = string.Empty;
}
