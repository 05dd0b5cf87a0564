namespace PlotLine.Models;

public sealed class ArchiveDeleteResult
{
}
