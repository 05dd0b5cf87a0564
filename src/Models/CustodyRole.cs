namespace PlotLine.Models;

public sealed class CustodyRole
{
}
