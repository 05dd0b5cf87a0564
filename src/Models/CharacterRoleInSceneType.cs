/*
 * The id and name of one character role-in-scene type.
 */
namespace PlotLine.Models;

public sealed class CharacterRoleInSceneType
{
    public int CharacterRoleInSceneTypeID { get; set; }
    public string TypeName { get; set; } = string.Empty;
}
