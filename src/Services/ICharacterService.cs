/*
 * Declares async operations for characters and their linked records: list, create, edit and detail
 * view models, saving and archiving, initial relationships and relationship events, scene
 * appearances, attribute events and knowledge. One synchronous helper formats a character's age.
 */
using PlotLine.Models;
using PlotLine.ViewModels;

namespace PlotLine.Services;

public interface ICharacterService
{
    Task<CharacterListViewModel> GetCharactersAsync(int projectId);
    Task<CharacterEditViewModel> GetCreateCharacterAsync(int projectId);
    /// <summary>
    /// The edit and detail models are nullable while the create model is not, so a caller must
    /// handle an unknown character id.
    /// </summary>
    Task<CharacterEditViewModel?> GetEditCharacterAsync(int characterId);
    Task<CharacterDetailViewModel?> GetCharacterDetailAsync(int characterId);
    Task<int> SaveCharacterAsync(CharacterEditViewModel model);
    Task ArchiveCharacterAsync(int characterId);

    Task ArchiveRelationshipAsync(int characterRelationshipId);

    Task<int> SaveInitialRelationshipAsync(InitialRelationshipEditViewModel model);
    Task<int> AddSceneCharacterAsync(SceneCharacterCreateViewModel model);
    Task<int> UpdateSceneCharacterAsync(SceneCharacterEditViewModel model);
    Task DeleteSceneCharacterAsync(int sceneCharacterId);

    Task<int> AddAttributeEventAsync(CharacterAttributeEventCreateViewModel model);
    Task<int> AddKnowledgeAsync(CharacterKnowledgeCreateViewModel model);
    Task DeleteKnowledgeAsync(int characterKnowledgeId);

    Task<int> AddRelationshipEventAsync(RelationshipEventCreateViewModel model);
    Task DeleteRelationshipEventAsync(int relationshipEventId);

    /// <summary>
    /// This is the only synchronous member, and the scene start time is optional.
    /// </summary>
    string DisplayAge(Character character, DateTime? sceneStartDateTime = null);
}
