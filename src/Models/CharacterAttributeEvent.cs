/*
 * A value for one attribute type of a character, optionally tied to a scene; the name fields carry
 * display text.
 */
namespace PlotLine.Models;

public sealed class CharacterAttributeEvent
{
    public int CharacterAttributeEventID { get; set; }
    public int CharacterID { get; set; }
    public int CharacterAttributeTypeID { get; set; }
    public string? AttributeTypeName { get; set; }
    public int? SceneID { get; set; }
    public string? SceneLabel { get; set; }
    public string AttributeValue { get; set; } = string.Empty;
    public string? Description { get; set; }
}
