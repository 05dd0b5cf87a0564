/*
 * Pairs a preset key with a preset name; both default to empty strings.
 */
namespace PlotLine.Models;

public sealed class GenreMetricPreset
{
    public string PresetKey { get; set; } = string.Empty;
    public string PresetName { get; set; } = string.Empty;
}
