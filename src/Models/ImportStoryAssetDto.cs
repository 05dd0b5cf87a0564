namespace PlotLine.Models;

/// <summary>
/// An imported story asset whose starting owner and starting location are given as names. Its state
/// history and event history are nested lists that default to empty, so an asset given no history
/// still has non-null lists.
/// </summary>
public sealed class ImportStoryAssetDto
{
    public string Name { get; set; } = string.Empty;
    public string? DisplayName { get; set; }
    public string? Type { get; set; }
    public int? Importance { get; set; }
    public string? Description { get; set; }
    public string? Notes { get; set; }
    public string? InitialOwnerCharacterName { get; set; }
    public string? InitialLocationName { get; set; }
    public List<ImportAssetStateDto> States { get; set; } = new();
    public List<ImportAssetEventDto> Events { get; set; } = new();
}
