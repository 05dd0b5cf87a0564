/*
 * One item in an export brief: its type, its title, and an optional status and detail.
 */
namespace PlotLine.Models;

public sealed class ExportBriefItem
{
    public string ItemType { get; set; } = string.Empty;
    public string Title { get; set; } = string.Empty;
    public string? Status { get; set; }
    public string? Detail { get; set; }
}
