namespace PlotLine.Models;

/// <summary>
/// A directed dependency from a source scene to a target scene within a project. It has a
/// dependency type, an optional description and a flag for whether the dependency is hard.
/// </summary>
public sealed class SceneDependency
{
    public int SceneDependencyID { get; set; }
    public int ProjectID { get; set; }
    public int SourceSceneID { get; set; }
    public int TargetSceneID { get; set; }
    public int SceneDependencyTypeID { get; set; }
    public string? Description { get; set; }
    public bool IsHardDependency { get; set; }
    /// <summary>
    /// TypeName and the two scene labels are text carried beside the IDs. They start as empty
    /// strings, not null.
    /// </summary>
    public string TypeName { get; set; } = string.Empty;
    public string SourceSceneLabel { get; set; } = string.Empty;
    public string TargetSceneLabel { get; set; } = string.Empty;
}
