/*
 * One archived record of any entity type, identified by type name and id, with display labels and
 * an optional archive date and reason.
 */
namespace PlotLine.Models;

public sealed class ArchivedItem
{
    public string EntityType { get; set; } = string.Empty;
    public int EntityID { get; set; }
    public string ProjectName { get; set; } = string.Empty;
    public string DisplayName { get; set; } = string.Empty;
    public string? ParentLabel { get; set; }
    public DateTime? ArchivedDate { get; set; }
    public string? ArchiveReason { get; set; }
}
