namespace PlotLine.Models;

/// <summary>
/// A scene choice labelled by book title, decimal chapter and scene numbers, and scene title.
/// </summary>
public sealed class SceneOption
{
    public int SceneID { get; set; }
    public string BookTitle { get; set; } = string.Empty;
    public decimal ChapterNumber { get; set; }
    public decimal SceneNumber { get; set; }
    public string SceneTitle { get; set; } = string.Empty;
}
