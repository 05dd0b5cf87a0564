namespace PlotLine.Models;

/// <summary>
/// An asset's name, kind and current state, with its event history condensed into one text field.
/// </summary>
public sealed class StoryBibleAssetSummary
{
    public string AssetName { get; set; } = string.Empty;
    public string? KindName { get; set; }
    public string? CurrentStateName { get; set; }
    public string? EventHistory { get; set; }
}
