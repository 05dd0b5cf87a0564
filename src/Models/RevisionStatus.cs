namespace PlotLine.Models;

/// <summary>
/// An ID and status-name pair for a revision status.
/// </summary>
public sealed class RevisionStatus
{
    public int RevisionStatusID { get; set; }
    public string StatusName { get; set; } = string.Empty;
}
