/*
 * Declares persistence for characters and the story data around them. This covers scene
 * appearances, attribute events, knowledge items, relationships and relationship events. Knowledge
 * items and relationship events can be listed by scene or by character. Characters and
 * relationships are archived, while scene appearances, knowledge items and relationship events are
 * deleted. Lookup data, a per-project timeline and a relationship map are read as whole results.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using PlotLine.Models;

namespace PlotLine.Data;

public interface ICharacterRepository
{
    Task<CharacterLookupData> GetLookupsAsync();
    Task<IReadOnlyList<Character>> ListCharactersAsync(int projectId);
    Task<Character?> GetCharacterAsync(int characterId);
    Task<int> SaveCharacterAsync(Character character);
    Task ArchiveCharacterAsync(int characterId);
    Task<IReadOnlyList<SceneCharacter>> ListSceneCharactersAsync(int sceneId);
    Task<int> SaveSceneCharacterAsync(SceneCharacter sceneCharacter);
    Task DeleteSceneCharacterAsync(int sceneCharacterId);
    /// <summary>
    /// Attribute events are listed per character and saved, and this interface gives no scene-based
    /// listing for them.
    /// </summary>
    Task<IReadOnlyList<CharacterAttributeEvent>> ListAttributeEventsByCharacterAsync(int characterId);
    Task<int> SaveAttributeEventAsync(CharacterAttributeEvent attributeEvent);
    Task<IReadOnlyList<CharacterKnowledgeItem>> ListKnowledgeBySceneAsync(int sceneId);
    Task<IReadOnlyList<CharacterKnowledgeItem>> ListKnowledgeByCharacterAsync(int characterId);
    Task<int> SaveKnowledgeAsync(CharacterKnowledgeItem knowledge);
    Task DeleteKnowledgeAsync(int characterKnowledgeId);
    Task<IReadOnlyList<CharacterRelationship>> ListRelationshipsByProjectAsync(int projectId);
    Task<IReadOnlyList<CharacterRelationship>> ListRelationshipsByCharacterAsync(int characterId);
    /// <summary>
    /// Lists a character's initial relationships as a separate query from the full relationship
    /// list above.
    /// </summary>
    Task<IReadOnlyList<CharacterRelationship>> ListInitialRelationshipsByCharacterAsync(int characterId);
    Task<int> SaveRelationshipAsync(CharacterRelationship relationship);
    Task ArchiveRelationshipAsync(int characterRelationshipId);
    Task<IReadOnlyList<RelationshipEvent>> ListRelationshipEventsBySceneAsync(int sceneId);
    Task<IReadOnlyList<RelationshipEvent>> ListRelationshipEventsByCharacterAsync(int characterId);
    Task<int> SaveRelationshipEventAsync(RelationshipEvent relationshipEvent);
    Task DeleteRelationshipEventAsync(int relationshipEventId);
    /// <summary>
    /// Returns characters and their scene appearances together, optionally filtered to one book.
    /// </summary>
    Task<(IReadOnlyList<Character> Characters, IReadOnlyList<SceneCharacter> Appearances)> GetTimelineAsync(int projectId, int? bookId);
    /// <summary>
    /// Gathers the project's relationship map as one RelationshipMapData result.
    /// </summary>
    Task<RelationshipMapData> GetRelationshipMapAsync(int projectId);
}
