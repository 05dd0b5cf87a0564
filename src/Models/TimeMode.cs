namespace PlotLine.Models;

/// <summary>
/// An ID and name pair for a time mode.
/// </summary>
public sealed class TimeMode
{
    public int TimeModeID { get; set; }
    public string TimeModeName { get; set; } = string.Empty;
}
