/*
 * The id and name of one character attribute type.
 */
namespace PlotLine.Models;

public sealed class CharacterAttributeType
{
    public int CharacterAttributeTypeID { get; set; }
    public string TypeName { get; set; } = string.Empty;
}
