namespace PlotLine.Models;

/// <summary>
/// One checklist entry on a scene, with a completion flag and an optional sort order.
/// </summary>
public sealed class SceneChecklistItem
{
    public int SceneChecklistItemID { get; set; }
    public int SceneID { get; set; }
    public string ItemText { get; set; } = string.Empty;
    public bool IsCompleted { get; set; }
    public int? SortOrder { get; set; }
}
