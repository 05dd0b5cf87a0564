namespace PlotLine.Models;

public sealed class AnalyticsCharacterAppearance
{
}
