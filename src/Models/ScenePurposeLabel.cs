namespace PlotLine.Models;

/// <summary>
/// Links a scene to one purpose type and carries that purpose's name.
/// </summary>
public sealed class ScenePurposeLabel
{
    public int SceneID { get; set; }
    public int ScenePurposeTypeID { get; set; }
    public string PurposeName { get; set; } = string.Empty;
}
