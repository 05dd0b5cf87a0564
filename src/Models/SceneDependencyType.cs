namespace PlotLine.Models;

/// <summary>
/// An ID and type-name pair for a scene dependency type.
/// </summary>
public sealed class SceneDependencyType
{
    public int SceneDependencyTypeID { get; set; }
    public string TypeName { get; set; } = string.Empty;
}
