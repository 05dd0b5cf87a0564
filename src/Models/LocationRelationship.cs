namespace PlotLine.Models;

/// <summary>
/// A directed link from one location to another. It has a relationship type, an optional strength,
/// and flags for whether speech, loud noise, movement or clear sight carry across and whether
/// direct travel is possible.
/// </summary>
public sealed class LocationRelationship
{
    public int LocationRelationshipID { get; set; }
    public int FromLocationID { get; set; }
    public int ToLocationID { get; set; }
    public int LocationRelationshipTypeID { get; set; }
    /// <summary>
    /// IsBidirectional marks whether the link also applies from ToLocationID back to
    /// FromLocationID. The sensing and travel flags below are independent booleans.
    /// </summary>
    public bool IsBidirectional { get; set; }
    public int? Strength { get; set; }
    public bool CanHearNormalSpeech { get; set; }
    public bool CanHearLoudNoise { get; set; }
    public bool CanSeeMovement { get; set; }
    public bool CanSeeClearly { get; set; }
    public bool CanTravelDirectly { get; set; }
    public string? Notes { get; set; }
}
