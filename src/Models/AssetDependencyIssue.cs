namespace PlotLine.Models;

public sealed class AssetDependencyIssue
{
}
