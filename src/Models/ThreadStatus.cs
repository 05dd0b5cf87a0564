namespace PlotLine.Models;

/// <summary>
/// An ID and status-name pair for a thread status.
/// </summary>
public sealed class ThreadStatus
{
    public int ThreadStatusID { get; set; }
    public string StatusName { get; set; } = string.Empty;
}
