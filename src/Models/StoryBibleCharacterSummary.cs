namespace PlotLine.Models;

/// <summary>
/// A character's scene count, with labels for the first scene and the last scene.
/// </summary>
public sealed class StoryBibleCharacterSummary
{
    public string CharacterName { get; set; } = string.Empty;
    public int SceneCount { get; set; }
    public string? FirstSceneLabel { get; set; }
    public string? LastSceneLabel { get; set; }
}
