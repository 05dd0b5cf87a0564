namespace PlotLine.Models;

/// <summary>
/// For one scene, counts how many scenes it depends on and how many scenes depend on it.
/// </summary>
public sealed class SceneDependencyCount
{
    public int SceneID { get; set; }
    public int DependsOnCount { get; set; }
    public int DependedOnByCount { get; set; }
}
