/*
 * Bundles the asset lookup lists in one object: kinds, states, event types, dependency types,
 * custody event types and custody roles.
 */
namespace PlotLine.Models;

public sealed class AssetLookupData
{
    /// <summary>
    /// Every list starts as an empty array, so a consumer can enumerate it even when nothing was
    /// assigned.
    /// </summary>
    public IReadOnlyList<AssetKind> AssetKinds { get; set; } = Array.Empty<AssetKind>();
    public IReadOnlyList<AssetState> AssetStates { get; set; } = Array.Empty<AssetState>();
    public IReadOnlyList<AssetEventType> AssetEventTypes { get; set; } = Array.Empty<AssetEventType>();
    public IReadOnlyList<AssetDependencyType> AssetDependencyTypes { get; set; } = Array.Empty<AssetDependencyType>();
    public IReadOnlyList<AssetCustodyEventType> AssetCustodyEventTypes { get; set; } = Array.Empty<AssetCustodyEventType>();
    public IReadOnlyList<CustodyRole> CustodyRoles { get; set; } = Array.Empty<CustodyRole>();
}
