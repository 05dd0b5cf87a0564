namespace PlotLine.Models;

public sealed class CharacterRoleInSceneType
{
}
