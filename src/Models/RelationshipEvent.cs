namespace PlotLine.Models;

/// <summary>
/// A change in a character relationship at one scene. It records the new state, an optional
/// intensity and whether the other character knows of the change.
/// </summary>
public sealed class RelationshipEvent
{
    public int RelationshipEventID { get; set; }
    public int CharacterRelationshipID { get; set; }
    /// <summary>
    /// The character names, and the book, chapter and scene fields below, are copies carried beside
    /// the IDs; they are not derived here.
    /// </summary>
    public string? CharacterAName { get; set; }
    public string? CharacterBName { get; set; }
    public int SceneID { get; set; }
    public int RelationshipStateID { get; set; }
    public string? RelationshipStateName { get; set; }
    /// <summary>
    /// Intensity is nullable, so an event can record a state change without an intensity.
    /// </summary>
    public int? Intensity { get; set; }
    public bool IsKnownToOtherCharacter { get; set; }
    public string? Description { get; set; }
    public DateTime CreatedDate { get; set; }
    public string? BookTitle { get; set; }
    public decimal ChapterNumber { get; set; }
    public decimal SceneNumber { get; set; }
    public string? SceneTitle { get; set; }
}
