namespace PlotLine.Models;

/// <summary>
/// A relationship between two characters. It holds the category and type, the initial relationship
/// name, state and intensity, the current state and intensity, and the event history as a single
/// text field.
/// </summary>
public sealed class StoryBibleRelationshipSummary
{
    public string CharacterAName { get; set; } = string.Empty;
    public string CharacterBName { get; set; } = string.Empty;
    public string? RelationshipCategoryName { get; set; }
    public string? RelationshipTypeName { get; set; }
    public string? InitialRelationshipName { get; set; }
    public string? InitialStateName { get; set; }
    /// <summary>
    /// Both intensities are nullable, so either the initial or the current value may be absent
    /// while the other is set.
    /// </summary>
    public int? InitialIntensity { get; set; }
    public string? CurrentStateName { get; set; }
    public int? CurrentIntensity { get; set; }
    public string? EventHistory { get; set; }
}
