namespace PlotLine.Models;

/// <summary>
/// One step in a relationship's progression at a scene. It holds a state, an intensity and a change
/// in intensity, each of which is optional.
/// </summary>
public sealed class RelationshipProgressionPoint
{
    public int SceneID { get; set; }
    public string SceneLabel { get; set; } = string.Empty;
    public string? RelationshipStateName { get; set; }
    public int? Intensity { get; set; }
    /// <summary>
    /// IntensityChange is a stored nullable value and is not computed from Intensity in this class.
    /// </summary>
    public int? IntensityChange { get; set; }
    public bool IsKnownToOtherCharacter { get; set; }
    public string? Description { get; set; }
}
