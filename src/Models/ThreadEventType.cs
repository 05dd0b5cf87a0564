namespace PlotLine.Models;

/// <summary>
/// An ID and type-name pair for a thread event type.
/// </summary>
public sealed class ThreadEventType
{
    public int ThreadEventTypeID { get; set; }
    public string TypeName { get; set; } = string.Empty;
}
