/*
 * One continuity warning, optionally tied to a scene, with its message, type, severity, entity
 * type, and flags for dismissed and intentional.
 */
namespace PlotLine.Models;

public sealed class ContinuityWarning
{
    public int ContinuityWarningID { get; set; }
    public int? SceneID { get; set; }
    public string Message { get; set; } = string.Empty;
    public string? SceneLabel { get; set; }
    public bool IsDismissed { get; set; }
    public bool IsIntentional { get; set; }
    public string WarningTypeName { get; set; } = string.Empty;
    public string SeverityName { get; set; } = string.Empty;
    public string EntityType { get; set; } = string.Empty;
}
