/*
 * Builds the view models for listing, creating, editing and viewing story assets, and turns
 * submitted forms back into entities for the repositories. Each read method loads the project and
 * asset lookup data, returns null when the project or asset is missing, and then fills drop-down
 * lists from the lookups and the project's locations. The write methods map form fields one to one
 * onto entities and hand them to the asset repository. Adding an asset event can first create a
 * new asset inline, reusing the create defaults.
 */
using Microsoft.AspNetCore.Mvc.Rendering;
using PlotLine.Data;
using PlotLine.Models;
using PlotLine.ViewModels;

namespace PlotLine.Services
{
    public sealed class AssetService : IAssetService
    {
        /// <summary>
        /// Used only to load the owning project, so that read methods can return null for projects
        /// that no longer resolve.
        /// </summary>
        private readonly IProjectRepository projects;
        private readonly IAssetRepository assets;
        /// <summary>
        /// Only consulted when filling the location drop-down on create and edit forms.
        /// </summary>
        private readonly ILocationRepository locations;

        public AssetService(IProjectRepository projects, IAssetRepository assets, ILocationRepository locations)
        {
            this.projects = projects;
            this.assets = assets;
            this.locations = locations;
        }

        /// <summary>
        /// Lookups are fetched before the project check, so a missing project still costs that
        /// query. The asset list is awaited inside the initializer, which only runs when the
        /// project exists.
        /// </summary>
        public async Task<StoryAssetListViewModel?> GetAssetsAsync(int projectId)
        {
            Project? project = await projects.GetAsync(projectId);
            AssetLookupData lookupData = await assets.GetLookupsAsync();

            return project == null ? null : new StoryAssetListViewModel
            {
                Project = project,
                Assets = await assets.ListAssetsAsync(projectId),
                AssetDependencyTypeOptions = ChapterService.ToSelectList(lookupData.AssetDependencyTypes, x => x.AssetDependencyTypeID, x => x.TypeName),
                AssetStateOptions = OptionalStateList(lookupData.AssetStates)
            };
        }

        /// <summary>
        /// New assets start at importance 5 and default to the "Physical Object" kind, or to the
        /// first kind when that name is absent. The state is left null when no "Unknown" state
        /// exists. First() throws if there are no asset kinds at all.
        /// </summary>
        public async Task<StoryAssetEditViewModel?> GetCreateAssetAsync(int projectId)
        {
            Project? project = await projects.GetAsync(projectId);
            if (project == null) return null;

            AssetLookupData lookupData = await assets.GetLookupsAsync();
            StoryAssetEditViewModel model = new()
            {
                ProjectID = projectId,
                Project = project,
                Importance = 5,
                AssetKindID = lookupData.AssetKinds.FirstOrDefault(x => x.KindName == "Physical Object")?.AssetKindID ?? lookupData.AssetKinds.First().AssetKindID,
                CurrentStateID = lookupData.AssetStates.FirstOrDefault(x => x.StateName == "Unknown")?.AssetStateID
            };
            return await PopulateAssetListsAsync(model, lookupData);
        }

        /// <summary>
        /// Returns null both for an unknown asset and for an asset whose project cannot be loaded,
        /// so callers cannot tell the two apart.
        /// </summary>
        public async Task<StoryAssetEditViewModel?> GetEditAssetAsync(int storyAssetId)
        {
            StoryAsset? asset = await assets.GetAssetAsync(storyAssetId);
            if (asset == null) return null;

            Project? project = await projects.GetAsync(asset.ProjectID);
            if (project == null) return null;

            AssetLookupData lookupData = await assets.GetLookupsAsync();
            StoryAssetEditViewModel model = new()
            {
                StoryAssetID = asset.StoryAssetID,
                ProjectID = asset.ProjectID,
                AssetName = asset.AssetName,
                AssetKindID = asset.AssetKindID,
                Description = asset.Description,
                Importance = asset.Importance,
                CurrentStateID = asset.CurrentStateID,
                CurrentLocationID = asset.CurrentLocationID,
                IsResolved = asset.IsResolved,
                ShowInQuickAddBar = asset.ShowInQuickAddBar,
                Project = project
            };
            return await PopulateAssetListsAsync(model, lookupData);
        }

        /// <summary>
        /// The project's asset list is loaded once and reused for the dependency form's default
        /// source and for the asset drop-down.
        /// </summary>
        public async Task<StoryAssetDetailViewModel?> GetAssetDetailAsync(int storyAssetId)
        {
            StoryAsset? asset = await assets.GetAssetAsync(storyAssetId);
            if (asset == null) return null;

            Project? project = await projects.GetAsync(asset.ProjectID);
            if (project == null) return null;

            AssetLookupData lookupData = await assets.GetLookupsAsync();
            var projectAssets = await assets.ListAssetsAsync(asset.ProjectID);
            return new StoryAssetDetailViewModel
            {
                Project = project,
                Asset = asset,
                ProjectAssets = projectAssets,
                Events = await assets.ListEventsByAssetAsync(storyAssetId),
                Dependencies = await assets.ListDependenciesByAssetAsync(storyAssetId),
                CustodyEvents = await assets.ListCustodyByAssetAsync(storyAssetId),
                NewDependency = new AssetDependencyEditViewModel
                {
                    ProjectID = asset.ProjectID,
                    SourceAssetID = projectAssets.FirstOrDefault(x => x.StoryAssetID != asset.StoryAssetID)?.StoryAssetID ?? asset.StoryAssetID,
                    TargetAssetID = asset.StoryAssetID,
                    AssetDependencyTypeID = lookupData.AssetDependencyTypes.FirstOrDefault(x => x.TypeName == "Requires")?.AssetDependencyTypeID
                        ?? lookupData.AssetDependencyTypes.First().AssetDependencyTypeID
                },
                AssetOptions = ChapterService.ToSelectList(projectAssets, x => x.StoryAssetID, x => x.AssetName),
                AssetDependencyTypeOptions = ChapterService.ToSelectList(lookupData.AssetDependencyTypes, x => x.AssetDependencyTypeID, x => x.TypeName),
                AssetStateOptions = OptionalStateList(lookupData.AssetStates)
            };
        }

        /// <summary>
        /// A StoryAssetID of 0 is what AddAssetEventAsync sends for a new asset. The returned int
        /// is used there as the id of the saved asset.
        /// </summary>
        public Task<int> SaveAssetAsync(StoryAssetEditViewModel model) => assets.SaveAssetAsync(new StoryAsset
        {
            StoryAssetID = model.StoryAssetID,
            ProjectID = model.ProjectID,
            AssetName = model.AssetName,
            AssetKindID = model.AssetKindID,
            Description = model.Description,
            Importance = model.Importance,
            CurrentStateID = model.CurrentStateID,
            CurrentLocationID = model.CurrentLocationID,
            IsResolved = model.IsResolved,
            ShowInQuickAddBar = model.ShowInQuickAddBar
        });

        public Task ArchiveAssetAsync(int storyAssetId) => assets.ArchiveAssetAsync(storyAssetId);

        /// <summary>
        /// A StoryAssetID of null or 0 means "create the asset from the inline fields first", and
        /// the new id is then attached to the event.
        /// </summary>
        public async Task<int> AddAssetEventAsync(AssetEventCreateViewModel model)
        {
            AssetLookupData lookupData = await assets.GetLookupsAsync();
            int assetId = model.StoryAssetID ?? 0;
            if (assetId == 0)
            {
                // The project comes from ProjectID, or from ReturnProjectID when that is null.
                // Without either, or with a blank name, nothing is saved and the form gets this
                // message.
                if ((model.ProjectID ?? model.ReturnProjectID) is not int projectId || string.IsNullOrWhiteSpace(model.NewAssetName))
                    throw new InvalidOperationException("Choose an asset or enter a new asset name.");

                assetId = await assets.SaveAssetAsync(new StoryAsset
                {
                    ProjectID = projectId,
                    AssetName = model.NewAssetName.Trim(),
                    AssetKindID = model.NewAssetKindID ?? lookupData.AssetKinds.FirstOrDefault(x => x.KindName == "Other")?.AssetKindID ?? lookupData.AssetKinds.First().AssetKindID,
                    Importance = 5,
                    CurrentStateID = model.FromStateID ?? lookupData.AssetStates.FirstOrDefault(x => x.StateName == "Unknown")?.AssetStateID
                });
            }

            // An unmatched event type id does not fail; it silently becomes the first event type,
            // and First() throws only when no types exist.
            var eventType = lookupData.AssetEventTypes.FirstOrDefault(x => x.AssetEventTypeID == model.AssetEventTypeID)
                ?? lookupData.AssetEventTypes.First();
            // A blank title takes the event type's name, e.g. an untitled event of a type named
            // "Lost" is saved with the title "Lost".
            string title = string.IsNullOrWhiteSpace(model.EventTitle) ? eventType.TypeName : model.EventTitle.Trim();
            return await assets.SaveEventAsync(new AssetEvent
            {
                StoryAssetID = assetId,
                SceneID = model.SceneID,
                AssetEventTypeID = eventType.AssetEventTypeID,
                FromStateID = model.FromStateID,
                ToStateID = model.ToStateID,
                EventTitle = title,
                EventDescription = model.EventDescription
            });
        }

        public Task DeleteAssetEventAsync(int assetEventId) => assets.DeleteEventAsync(assetEventId);

        /// <summary>
        /// Custodian names, character ids and the role are passed beside the event, leaving the
        /// repository to link custodians to it.
        /// </summary>
        public Task<int> AddCustodyEventAsync(AssetCustodyCreateViewModel model) => assets.SaveCustodyEventAsync(new AssetCustodyEvent
        {
            StoryAssetID = model.StoryAssetID,
            SceneID = model.SceneID,
            AssetCustodyEventTypeID = model.AssetCustodyEventTypeID,
            Description = model.Description
        }, model.CustodianNames, model.CustodianCharacterIds, model.CustodyRoleID);

        public Task DeleteCustodyEventAsync(int assetCustodyEventId) => assets.DeleteCustodyEventAsync(assetCustodyEventId);

        public Task<int> SaveDependencyAsync(AssetDependencyEditViewModel model) => assets.SaveDependencyAsync(new AssetDependency
        {
            AssetDependencyID = model.AssetDependencyID,
            SourceAssetID = model.SourceAssetID,
            TargetAssetID = model.TargetAssetID,
            AssetDependencyTypeID = model.AssetDependencyTypeID,
            SourceRequiredStateID = model.SourceRequiredStateID,
            TargetBlockedStateID = model.TargetBlockedStateID,
            Description = model.Description
        });

        public Task DeleteDependencyAsync(int assetDependencyId) => assets.DeleteDependencyAsync(assetDependencyId);

        /// <summary>
        /// Passes the asset, the scene and the intended new state to the repository, which reports
        /// any dependency rules the change would break.
        /// </summary>
        public Task<IReadOnlyList<AssetDependencyIssue>> CheckDependencyIssuesAsync(int storyAssetId, int sceneId, int? toStateId) =>
            assets.CheckDependencyIssuesAsync(storyAssetId, sceneId, toStateId);

        /// <summary>
        /// Mutates and returns the same model instance. Locations are read for model.ProjectID, so
        /// ProjectID must be set before this call.
        /// </summary>
        private async Task<StoryAssetEditViewModel> PopulateAssetListsAsync(StoryAssetEditViewModel model, AssetLookupData lookupData)
        {
            model.AssetKindOptions = ChapterService.ToSelectList(lookupData.AssetKinds, x => x.AssetKindID, x => x.KindName);
            model.AssetStateOptions = OptionalStateList(lookupData.AssetStates);
            model.LocationOptions = ToOptionalLocationList(await locations.ListByProjectAsync(model.ProjectID));
            return model;
        }

        /// <summary>
        /// One item per state, in input order, with the state name as text and the id as the value.
        /// No blank entry is added here.
        /// </summary>
        private static IReadOnlyList<SelectListItem> OptionalStateList(IEnumerable<AssetState> states) =>
            states.Select(x => new SelectListItem(x.StateName, x.AssetStateID.ToString())).ToList();

        /// <summary>
        /// Indents each location name by two spaces per depth level to show nesting. Example: Depth
        /// 2 gives four leading spaces.
        /// </summary>
        private static IReadOnlyList<SelectListItem> ToOptionalLocationList(IEnumerable<LocationItem> items) =>
            items.Select(x => new SelectListItem(new string(' ', x.Depth * 2) + x.LocationName, x.LocationID.ToString())).ToList();
    }
}
