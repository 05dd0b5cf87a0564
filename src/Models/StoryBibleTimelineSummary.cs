namespace PlotLine.Models;

/// <summary>
/// One timeline row for a scene. It gives the book ID and title, decimal chapter and scene numbers,
/// the scene title, the POV character, the location path, the revision status and the summary.
/// </summary>
public sealed class StoryBibleTimelineSummary
{
    public int BookID { get; set; }
    public string BookTitle { get; set; } = string.Empty;
    public decimal ChapterNumber { get; set; }
    public decimal SceneNumber { get; set; }
    public string SceneTitle { get; set; } = string.Empty;
    public string? PovCharacterName { get; set; }
    public string? LocationPath { get; set; }
    public string? RevisionStatusName { get; set; }
    public string? Summary { get; set; }
}
