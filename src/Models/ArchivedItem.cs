namespace PlotLine.Models;

public sealed class ArchivedItem
{
}
