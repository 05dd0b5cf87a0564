namespace PlotLine.Models;

/// <summary>
/// An ID and type-name pair for a presence type.
/// </summary>
public sealed class PresenceType
{
    public int PresenceTypeID { get; set; }
    public string TypeName { get; set; } = string.Empty;
}
