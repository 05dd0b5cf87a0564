namespace PlotLine.Models;

/// <summary>
/// Gathers into one object the characters, the book, chapter and scene lists, the relationships,
/// their events and the relationship categories. Each list starts as an empty array, so an instance
/// with no data can still be enumerated without null checks.
/// </summary>
public sealed class RelationshipMapData
{
    public IReadOnlyList<Character> Characters { get; set; } = Array.Empty<Character>();
    public IReadOnlyList<Book> Books { get; set; } = Array.Empty<Book>();
    public IReadOnlyList<Chapter> Chapters { get; set; } = Array.Empty<Chapter>();
    public IReadOnlyList<Scene> Scenes { get; set; } = Array.Empty<Scene>();
    public IReadOnlyList<CharacterRelationship> Relationships { get; set; } = Array.Empty<CharacterRelationship>();
    public IReadOnlyList<RelationshipEvent> RelationshipEvents { get; set; } = Array.Empty<RelationshipEvent>();
    public IReadOnlyList<RelationshipCategory> RelationshipCategories { get; set; } = Array.Empty<RelationshipCategory>();
}
