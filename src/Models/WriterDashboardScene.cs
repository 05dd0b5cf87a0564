namespace PlotLine.Models;

public sealed class WriterDashboardScene
{
}
