namespace PlotLine.Models;

/// <summary>
/// Bundles the lists of plot line types, thread types, thread statuses and thread event types. Each
/// list starts empty, so it can be enumerated before it is loaded.
/// </summary>
public sealed class PlotLookupData
{
    public IReadOnlyList<PlotLineType> PlotLineTypes { get; set; } = Array.Empty<PlotLineType>();
    public IReadOnlyList<ThreadType> ThreadTypes { get; set; } = Array.Empty<ThreadType>();
    public IReadOnlyList<ThreadStatus> ThreadStatuses { get; set; } = Array.Empty<ThreadStatus>();
    public IReadOnlyList<ThreadEventType> ThreadEventTypes { get; set; } = Array.Empty<ThreadEventType>();
}
