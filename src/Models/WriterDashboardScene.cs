/*
 * One scene row for a writer's dashboard: its project and chapter, label and draft status, and an
 * optional priority, last-worked time and reason.
 */
namespace PlotLine.Models;

public sealed class WriterDashboardScene
{
    public int SceneID { get; set; }
    public int ChapterID { get; set; }
    public string ProjectName { get; set; } = string.Empty;
    public string SceneLabel { get; set; } = string.Empty;
    public string DraftStatus { get; set; } = string.Empty;
    public int? Priority { get; set; }
    public DateTime? LastWorkedOn { get; set; }
    public string? Reason { get; set; }
}
