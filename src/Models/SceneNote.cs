namespace PlotLine.Models;

/// <summary>
/// A note on a scene with a type, an optional title and an optional sort order, plus pinned and
/// resolved flags.
/// </summary>
public sealed class SceneNote
{
    public int SceneNoteID { get; set; }
    public int SceneID { get; set; }
    public int SceneNoteTypeID { get; set; }
    public string? NoteTitle { get; set; }
    public string NoteText { get; set; } = string.Empty;
    public int? SortOrder { get; set; }
    public bool IsPinned { get; set; }
    public bool IsResolved { get; set; }
}
