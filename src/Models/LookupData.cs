namespace PlotLine.Models;

/// <summary>
/// Bundles the scene-level lookup lists: revision statuses, time modes, duration units, time
/// confidences and scene purpose types. Each list is an empty array until it is filled, so callers
/// can enumerate any list before it has been loaded.
/// </summary>
public sealed class LookupData
{
    public IReadOnlyList<RevisionStatus> RevisionStatuses { get; set; } = Array.Empty<RevisionStatus>();
    public IReadOnlyList<TimeMode> TimeModes { get; set; } = Array.Empty<TimeMode>();
    public IReadOnlyList<DurationUnit> DurationUnits { get; set; } = Array.Empty<DurationUnit>();
    public IReadOnlyList<TimeConfidence> TimeConfidences { get; set; } = Array.Empty<TimeConfidence>();
    public IReadOnlyList<ScenePurposeType> ScenePurposeTypes { get; set; } = Array.Empty<ScenePurposeType>();
}
