namespace PlotLine.Models;

/// <summary>
/// An attachment on a scene with a type and a title. It can hold a file path, an external URL or
/// both, and each of these is optional.
/// </summary>
public sealed class SceneAttachment
{
    public int SceneAttachmentID { get; set; }
    public int SceneID { get; set; }
    public int SceneAttachmentTypeID { get; set; }
    public string Title { get; set; } = string.Empty;
    public string? FilePath { get; set; }
    public string? ExternalUrl { get; set; }
    public string? Notes { get; set; }
}
