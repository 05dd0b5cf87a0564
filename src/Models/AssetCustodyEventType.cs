namespace PlotLine.Models;

public sealed class AssetCustodyEventType
{
}
