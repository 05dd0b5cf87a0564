namespace PlotLine.Models;

/// <summary>
/// A location, given by its full path, with counts of the scenes, characters and assets tied to it.
/// </summary>
public sealed class StoryBibleLocationSummary
{
    public string LocationPath { get; set; } = string.Empty;
    public int SceneCount { get; set; }
    public int CharacterCount { get; set; }
    public int AssetCount { get; set; }
}
