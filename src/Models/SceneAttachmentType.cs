namespace PlotLine.Models;

/// <summary>
/// An ID and type-name pair for a scene attachment type.
/// </summary>
public sealed class SceneAttachmentType
{
    public int SceneAttachmentTypeID { get; set; }
    public string TypeName { get; set; } = string.Empty;
}
