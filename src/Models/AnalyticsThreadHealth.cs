/*
 * One plot thread's health figures: its status, importance, event count, last scene, scenes since
 * its last event, and a note.
 */
namespace PlotLine.Models;

public sealed class AnalyticsThreadHealth
{
    public int PlotThreadID { get; set; }
    public string ThreadTitle { get; set; } = string.Empty;
    public string? ThreadStatusName { get; set; }
    public int Importance { get; set; }
    public int EventCount { get; set; }
    public string? LastSceneLabel { get; set; }
    public int? ScenesSinceLastEvent { get; set; }
    public string HealthNote { get; set; } = string.Empty;
}
