namespace PlotLine.Models;

public sealed class CharacterAttributeType
{
}
