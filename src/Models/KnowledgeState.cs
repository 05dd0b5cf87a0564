namespace PlotLine.Models;

public sealed class KnowledgeState
{
}
