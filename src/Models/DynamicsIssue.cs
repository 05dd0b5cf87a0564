/*
 * A categorised issue with a title, an optional detail and an optional scene id.
 */
namespace PlotLine.Models;

public sealed class DynamicsIssue
{
    public string Category { get; set; } = string.Empty;
    public string Title { get; set; } = string.Empty;
    public string? Detail { get; set; }
    public int? SceneID { get; set; }
}
