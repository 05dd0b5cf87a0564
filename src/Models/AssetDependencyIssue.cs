/*
 * A message tied to one asset dependency by its id.
 */
namespace PlotLine.Models;

public sealed class AssetDependencyIssue
{
    public int AssetDependencyID { get; set; }
    public string Message { get; set; } = string.Empty;
}
