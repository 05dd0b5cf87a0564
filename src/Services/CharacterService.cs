using PlotLine.Data;
using PlotLine.Models;
using PlotLine.ViewModels;

namespace PlotLine.Services;

/// <summary>
/// Characters and what happens to them in scenes. The methods are completed with the Characters
/// work.
/// </summary>
public sealed class CharacterService(
    ICharacterRepository characters,
    IProjectRepository projects,
    IBookRepository books,
    ISceneRepository scenes,
    ILocationRepository locations) : ICharacterService
{
    public Task<CharacterListViewModel> GetCharactersAsync(int projectId) => throw new NotImplementedException();
    public Task<CharacterEditViewModel> GetCreateCharacterAsync(int projectId) => throw new NotImplementedException();
    public Task<CharacterEditViewModel?> GetEditCharacterAsync(int characterId) => throw new NotImplementedException();
    public Task<CharacterDetailViewModel?> GetCharacterDetailAsync(int characterId) => throw new NotImplementedException();
    public Task<int> SaveCharacterAsync(CharacterEditViewModel model) => throw new NotImplementedException();
    public Task ArchiveCharacterAsync(int characterId) => throw new NotImplementedException();
    public Task ArchiveRelationshipAsync(int characterRelationshipId) => throw new NotImplementedException();
    public Task<int> SaveInitialRelationshipAsync(InitialRelationshipEditViewModel model) => throw new NotImplementedException();
    public Task<int> AddSceneCharacterAsync(SceneCharacterCreateViewModel model) => throw new NotImplementedException();
    public Task<int> UpdateSceneCharacterAsync(SceneCharacterEditViewModel model) => throw new NotImplementedException();
    public Task DeleteSceneCharacterAsync(int sceneCharacterId) => throw new NotImplementedException();
    public Task<int> AddAttributeEventAsync(CharacterAttributeEventCreateViewModel model) => throw new NotImplementedException();
    public Task<int> AddKnowledgeAsync(CharacterKnowledgeCreateViewModel model) => throw new NotImplementedException();
    public Task DeleteKnowledgeAsync(int characterKnowledgeId) => throw new NotImplementedException();
    public Task<int> AddRelationshipEventAsync(RelationshipEventCreateViewModel model) => throw new NotImplementedException();
    public Task DeleteRelationshipEventAsync(int relationshipEventId) => throw new NotImplementedException();
    public string DisplayAge(Character character, DateTime? sceneStartDateTime = null) => throw new NotImplementedException();
}
