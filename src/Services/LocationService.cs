/*
 * Builds the view models behind the location pages and turns posted edit models back into
 * entities, handing all storage to the project and location repositories. Read methods look up the
 * location or project first and return null when it is missing, then fill dropdown options from
 * the repository lookups through ChapterService.ToSelectList. Write methods copy form fields onto
 * a new entity and pass it straight to the location repository. The create and edit screens share
 * PopulateLocationListsAsync for their parent and type dropdowns.
 */
using Microsoft.AspNetCore.Mvc.Rendering;
using PlotLine.Data;
using PlotLine.Models;
using PlotLine.ViewModels;

namespace PlotLine.Services;

public sealed class LocationService(IProjectRepository projects, ILocationRepository locations) : ILocationService
{
    private IProjectRepository _projects = projects;
    private ILocationRepository _locations = locations;

    /// <summary>
    /// The project and the lookups are both fetched before the null check, so a missing project
    /// still runs the lookup query; the location list sits inside the initializer and is queried
    /// only when the project exists.
    /// </summary>
    public async Task<LocationListViewModel?> GetLocationsAsync(int projectId)
    {
        var project = await _projects.GetAsync(projectId);
        var lookupData = await _locations.GetLookupsAsync();
        return project is null ? null : new LocationListViewModel
        {
            Project = project,
            Locations = await _locations.ListByProjectAsync(projectId),
            RelationshipTypeOptions = ChapterService.ToSelectList(lookupData.RelationshipTypes, x => x.LocationRelationshipTypeID, x => x.TypeName)
        };
    }

    public async Task<LocationEditViewModel?> GetCreateAsync(int projectId)
    {
        var project = await _projects.GetAsync(projectId);
        if (project is null) return null;
        return await PopulateLocationListsAsync(new LocationEditViewModel { ProjectID = projectId, Project = project });
    }

    /// <summary>
    /// Project is set to whatever the project lookup returns for the location's ProjectID, with no
    /// null check here, unlike GetDetailAsync.
    /// </summary>
    public async Task<LocationEditViewModel?> GetEditAsync(int locationId)
    {
        var location = await _locations.GetAsync(locationId);
        if (location is null) return null;
        return await PopulateLocationListsAsync(new LocationEditViewModel
        {
            LocationID = location.LocationID,
            ProjectID = location.ProjectID,
            ParentLocationID = location.ParentLocationID,
            LocationName = location.LocationName,
            LocationTypeID = location.LocationTypeID,
            Description = location.Description,
            ShowInQuickAddBar = location.ShowInQuickAddBar,
            Project = await _projects.GetAsync(location.ProjectID)
        });
    }

    public async Task<LocationDetailViewModel?> GetDetailAsync(int locationId)
    {
        var location = await _locations.GetAsync(locationId);
        if (location is null) return null;
        var project = await _projects.GetAsync(location.ProjectID);
        if (project is null) return null;
        // The full project list is loaded once and reused both for the child locations and for the
        // relationship target dropdown.
        var allLocations = await _locations.ListByProjectAsync(project.ProjectID);
        var lookups = await _locations.GetLookupsAsync();
        return new LocationDetailViewModel
        {
            Project = project,
            Location = location,
            ChildLocations = allLocations.Where(x => x.ParentLocationID == location.LocationID).ToList(),
            Relationships = await _locations.ListRelationshipsByLocationAsync(location.LocationID),
            Scenes = await _locations.ListScenesByLocationAsync(location.LocationID),
            Characters = await _locations.ListCharactersByLocationAsync(location.LocationID),
            Assets = await _locations.ListAssetsByLocationAsync(location.LocationID),
            NewRelationship = new LocationRelationshipEditViewModel
            {
                ProjectID = project.ProjectID,
                FromLocationID = location.LocationID,
                LocationRelationshipTypeID = lookups.RelationshipTypes.FirstOrDefault()?.LocationRelationshipTypeID ?? 0
            },
            LocationOptions = allLocations.Where(x => x.LocationID != location.LocationID)
                .Select(x => new SelectListItem(new string(' ', x.Depth * 2) + x.LocationName, x.LocationID.ToString())).ToList(),
            RelationshipTypeOptions = ChapterService.ToSelectList(lookups.RelationshipTypes, x => x.LocationRelationshipTypeID, x => x.TypeName)
        };
    }

    /// <summary>
    /// A location picked as its own parent has ParentLocationID cleared to null. For example,
    /// LocationID 5 with ParentLocationID 5 is saved with no parent. The int result is whatever the
    /// repository's SaveAsync returns.
    /// </summary>
    public Task<int> SaveAsync(LocationEditViewModel model)
        => _locations.SaveAsync(new LocationItem
        {
            LocationID = model.LocationID,
            ProjectID = model.ProjectID,
            ParentLocationID = model.ParentLocationID == model.LocationID ? null : model.ParentLocationID,
            LocationName = model.LocationName,
            LocationTypeID = model.LocationTypeID,
            Description = model.Description,
            ShowInQuickAddBar = model.ShowInQuickAddBar
        });

    public Task ArchiveAsync(int locationId) => _locations.ArchiveAsync(locationId);

    public Task<int> SaveRelationshipAsync(LocationRelationshipEditViewModel model)
        => _locations.SaveRelationshipAsync(new LocationRelationship
        {
            LocationRelationshipID = model.LocationRelationshipID,
            FromLocationID = model.FromLocationID,
            ToLocationID = model.ToLocationID,
            LocationRelationshipTypeID = model.LocationRelationshipTypeID,
            IsBidirectional = model.IsBidirectional,
            Strength = model.Strength,
            CanHearNormalSpeech = model.CanHearNormalSpeech,
            CanHearLoudNoise = model.CanHearLoudNoise,
            CanSeeMovement = model.CanSeeMovement,
            CanSeeClearly = model.CanSeeClearly,
            CanTravelDirectly = model.CanTravelDirectly,
            Notes = model.Notes
        });

    public Task ArchiveRelationshipAsync(int locationRelationshipId) => _locations.ArchiveRelationshipAsync(locationRelationshipId);

    /// <summary>
    /// UpdateCurrentLocation is not stored on the entity. It goes to the repository as a separate
    /// argument.
    /// </summary>
    public Task<int> SaveSceneAssetLocationAsync(SceneAssetLocationCreateViewModel model)
        => _locations.SaveSceneAssetLocationAsync(new SceneAssetLocation
        {
            SceneAssetLocationID = model.SceneAssetLocationID,
            SceneID = model.SceneID,
            StoryAssetID = model.StoryAssetID,
            LocationID = model.LocationID,
            Description = model.Description
        }, model.UpdateCurrentLocation);

    public Task DeleteSceneAssetLocationAsync(int sceneAssetLocationId) => _locations.DeleteSceneAssetLocationAsync(sceneAssetLocationId);

    /// <summary>
    /// Fills the parent and type dropdowns on the given model and returns that same instance.
    /// Locations are listed by model.ProjectID, so it must be set before this call. On create,
    /// LocationID keeps its default value, so the exclusion filter drops no saved location. On
    /// edit, it keeps the location from being offered as its own parent.
    /// </summary>
    private async Task<LocationEditViewModel> PopulateLocationListsAsync(LocationEditViewModel model)
    {
        var lookups = await _locations.GetLookupsAsync();
        var allLocations = await _locations.ListByProjectAsync(model.ProjectID);
        model.ParentLocationOptions = allLocations.Where(x => x.LocationID != model.LocationID)
            .Select(x => new SelectListItem(new string(' ', x.Depth * 2) + x.LocationName, x.LocationID.ToString())).ToList();
        model.LocationTypeOptions = ChapterService.ToSelectList(lookups.LocationTypes, x => x.LocationTypeID, x => x.TypeName);
        return model;
    }
}
