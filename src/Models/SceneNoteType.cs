namespace PlotLine.Models;

/// <summary>
/// An ID and type-name pair for a scene note type.
/// </summary>
public sealed class SceneNoteType
{
    public int SceneNoteTypeID { get; set; }
    public string TypeName { get; set; } = string.Empty;
}
