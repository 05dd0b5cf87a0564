namespace PlotLine.Models;

public sealed class ThreadEvent
{
    public int ThreadEventID { get; set; }
    public int PlotThreadID { get; set; }
    public string? ThreadTitle { get; set; }
    public int SceneID { get; set; }
    public int EventTypeID { get; set; }
    public string EventTitle { get; set; } = string.Empty;
    public string? EventDescription { get; set; }
}
