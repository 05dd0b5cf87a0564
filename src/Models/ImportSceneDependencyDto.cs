namespace PlotLine.Models;

/// <summary>
/// An imported link between two scenes. Both ends are nullable ImportSceneReferenceDto values, and
/// the dependency type and strength are free text.
/// </summary>
public sealed class ImportSceneDependencyDto
{
    public ImportSceneReferenceDto? FromScene { get; set; }
    public ImportSceneReferenceDto? ToScene { get; set; }
    public string? DependencyType { get; set; }
    public string? Strength { get; set; }
    public string? Description { get; set; }
    public string? Notes { get; set; }
}
