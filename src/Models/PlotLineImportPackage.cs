namespace PlotLine.Models;

/// <summary>
/// The root of an import package. It holds optional header fields, then the project, aliases,
/// characters, locations, plot lines, story assets, scene dependencies and books. Every nested
/// object and list is created on construction, so a package that lacks a section still yields an
/// empty value instead of a null.
/// </summary>
public sealed class PlotLineImportPackage
{
    public string? PackageVersion { get; set; }
    public string? Source { get; set; }
    public string? CreatedBy { get; set; }
    /// <summary>
    /// CreatedDate is a string, not a DateTime, so its text is kept exactly as given.
    /// </summary>
    public string? CreatedDate { get; set; }
    public string? Description { get; set; }
    public ImportProjectDto Project { get; set; } = new();
    public ImportAliasesDto Aliases { get; set; } = new();
    public List<ImportCharacterDto> Characters { get; set; } = new();
    public List<ImportLocationDto> Locations { get; set; } = new();
    public List<ImportPlotLineDto> PlotLines { get; set; } = new();
    public List<ImportStoryAssetDto> StoryAssets { get; set; } = new();
    public List<ImportSceneDependencyDto> SceneDependencies { get; set; } = new();
    public List<ImportBookDto> Books { get; set; } = new();
}
