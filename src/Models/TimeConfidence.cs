namespace PlotLine.Models;

/// <summary>
/// An ID and name pair for a time confidence level.
/// </summary>
public sealed class TimeConfidence
{
    public int TimeConfidenceID { get; set; }
    public string TimeConfidenceName { get; set; } = string.Empty;
}
