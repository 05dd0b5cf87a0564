namespace PlotLine.Models;

/// <summary>
/// A character's appearance in one scene. It records the character's role and presence, where the
/// character is, enters and leaves, and notes on appearance, outfit, physical condition, emotional
/// state and knowledge.
/// </summary>
public sealed class SceneCharacter
{
    public int SceneCharacterID { get; set; }
    public int SceneID { get; set; }
    public int CharacterID { get; set; }
    public string? CharacterName { get; set; }
    public int? RoleInSceneTypeID { get; set; }
    public int? PresenceTypeID { get; set; }
    /// <summary>
    /// LocationID, EntryLocationID and ExitLocationID are separate nullable fields. A character can
    /// therefore enter at one location and leave at another, or have no location recorded at all.
    /// </summary>
    public int? LocationID { get; set; }
    public int? EntryLocationID { get; set; }
    public int? ExitLocationID { get; set; }
    public string? AppearanceNotes { get; set; }
    public string? OutfitDescription { get; set; }
    public string? PhysicalCondition { get; set; }
    public string? EmotionalState { get; set; }
    public string? KnowledgeNotes { get; set; }
    /// <summary>
    /// The role name and the book, chapter and scene fields are copies carried beside the IDs.
    /// ChapterNumber and SceneNumber are decimals.
    /// </summary>
    public string? RoleInSceneTypeName { get; set; }
    public string? BookTitle { get; set; }
    public decimal ChapterNumber { get; set; }
    public decimal SceneNumber { get; set; }
    public string? SceneTitle { get; set; }
}
