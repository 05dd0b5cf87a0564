namespace PlotLine.Models;

public sealed class ChapterOption
{
}
