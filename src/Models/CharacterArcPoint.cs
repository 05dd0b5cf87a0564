/*
 * One scene on a character's arc, with the role, emotional state, physical condition and attribute
 * changes noted there.
 */
namespace PlotLine.Models;

public sealed class CharacterArcPoint
{
    public int SceneID { get; set; }
    public string SceneLabel { get; set; } = string.Empty;
    public string? RoleInSceneTypeName { get; set; }
    public string? EmotionalState { get; set; }
    public string? PhysicalCondition { get; set; }
    public string? AttributeChanges { get; set; }
}
