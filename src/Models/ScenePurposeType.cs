namespace PlotLine.Models;

/// <summary>
/// An ID and purpose-name pair for a scene purpose type.
/// </summary>
public sealed class ScenePurposeType
{
    public int ScenePurposeTypeID { get; set; }
    public string PurposeName { get; set; } = string.Empty;
}
