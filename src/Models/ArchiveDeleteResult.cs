/*
 * The outcome of an archive or delete request: a success flag and a message.
 */
namespace PlotLine.Models;

public sealed class ArchiveDeleteResult
{
    public bool Succeeded { get; set; }
    public string Message { get; set; } = string.Empty;
}
