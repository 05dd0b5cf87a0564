namespace PlotLine.Models;

/// <summary>
/// An ID and type-name pair for a thread type.
/// </summary>
public sealed class ThreadType
{
    public int ThreadTypeID { get; set; }
    public string TypeName { get; set; } = string.Empty;
}
