namespace PlotLine.Models;

public sealed class CharacterArcPoint
{
}
