namespace PlotLine.Models;

public sealed class PresenceType
{
}
