/*
 * Bundles the character lookup lists: scene roles, presence types, attribute types, knowledge
 * states, and relationship types, states and categories.
 */
namespace PlotLine.Models;

public sealed class CharacterLookupData
{
    /// <summary>
    /// Each list defaults to an empty array, so views can enumerate it before any data is assigned.
    /// </summary>
    public IReadOnlyList<CharacterRoleInSceneType> RoleTypes { get; set; } = Array.Empty<CharacterRoleInSceneType>();
    public IReadOnlyList<PresenceType> PresenceTypes { get; set; } = Array.Empty<PresenceType>();
    public IReadOnlyList<CharacterAttributeType> AttributeTypes { get; set; } = Array.Empty<CharacterAttributeType>();
    public IReadOnlyList<KnowledgeState> KnowledgeStates { get; set; } = Array.Empty<KnowledgeState>();
    public IReadOnlyList<RelationshipType> RelationshipTypes { get; set; } = Array.Empty<RelationshipType>();
    public IReadOnlyList<RelationshipState> RelationshipStates { get; set; } = Array.Empty<RelationshipState>();
    public IReadOnlyList<RelationshipCategory> RelationshipCategories { get; set; } = Array.Empty<RelationshipCategory>();
}
