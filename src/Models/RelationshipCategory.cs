namespace PlotLine.Models;

/// <summary>
/// A relationship category with a name and a sort order.
/// </summary>
public sealed class RelationshipCategory
{
    public int RelationshipCategoryID { get; set; }
    public string CategoryName { get; set; } = string.Empty;
    public int SortOrder { get; set; }
}
