namespace PlotLine.Models;

public sealed class SceneAttachmentType
{
}
