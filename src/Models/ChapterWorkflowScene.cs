namespace PlotLine.Models;

public sealed class ChapterWorkflowScene
{
}
