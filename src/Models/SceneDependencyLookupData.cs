namespace PlotLine.Models;

/// <summary>
/// Holds the scene dependency type list, which is empty until it is filled.
/// </summary>
public sealed class SceneDependencyLookupData
{
    public IReadOnlyList<SceneDependencyType> DependencyTypes { get; set; } = Array.Empty<SceneDependencyType>();
}
