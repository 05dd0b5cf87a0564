/*
 * A relationship between characters A and B in a project, with type and category names, a scene
 * range, reader knowledge and notes.
 */
namespace PlotLine.Models;

public sealed class CharacterRelationship
{
    public int CharacterRelationshipID { get; set; }
    public int ProjectID { get; set; }
    public int CharacterAID { get; set; }
    public int CharacterBID { get; set; }
    public string CharacterAName { get; set; } = string.Empty;
    public string CharacterBName { get; set; } = string.Empty;
    public int RelationshipTypeID { get; set; }
    public string RelationshipTypeName { get; set; } = string.Empty;
    public string RelationshipCategoryName { get; set; } = string.Empty;
    public bool IsPermanent { get; set; }
    /// <summary>
    /// StartSceneID and EndSceneID are both nullable, so either end of the range may be open.
    /// </summary>
    public int? StartSceneID { get; set; }
    public int? EndSceneID { get; set; }
    public bool IsKnownToReader { get; set; }
    public string? Notes { get; set; }
    /// <summary>
    /// The initial-relationship fields form a second group: a flag, an optional book, a
    /// reader-knowledge flag, and an optional state and intensity.
    /// </summary>
    public bool IsInitialRelationship { get; set; }
    public int? InitialBookID { get; set; }
    public bool ReaderInitiallyKnows { get; set; }
    public int? InitialRelationshipStateID { get; set; }
    public string? InitialRelationshipStateName { get; set; }
    public int? InitialIntensity { get; set; }
    public bool IsReciprocal { get; set; }
}
