/*
 * Declares async operations for locations: list, create, edit and detail view models, saving and
 * archiving, managing relationships between locations, and saving or deleting scene asset location
 * records.
 */
using PlotLine.ViewModels;

namespace PlotLine.Services;

public interface ILocationService
{
    Task<LocationListViewModel> GetLocationsAsync(int projectId);
    Task<LocationEditViewModel> GetCreateAsync(int projectId);
    Task<LocationEditViewModel> GetEditAsync(int locationId);
    Task<LocationDetailViewModel> GetDetailAsync(int locationId);
    Task<int> SaveAsync(LocationEditViewModel model);
    Task ArchiveAsync(int locationId);

    Task<int> SaveRelationshipAsync(LocationRelationshipEditViewModel model);
    Task ArchiveRelationshipAsync(int locationRelationshipId);

    Task<int> SaveSceneAssetLocationAsync(SceneAssetLocationCreateViewModel model);
    Task DeleteSceneAssetLocationAsync(int sceneAssetLocationId);
}
