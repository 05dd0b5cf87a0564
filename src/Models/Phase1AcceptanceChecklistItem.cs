namespace PlotLine.Models;

public sealed class Phase1AcceptanceChecklistItem
{
}
