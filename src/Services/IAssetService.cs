/*
 * Declares async operations behind the story asset screens: building list, edit and detail view
 * models, saving and archiving assets, adding or deleting asset and custody events, managing
 * dependencies, and checking dependency issues.
 */
using PlotLine.Models;
using PlotLine.ViewModels;

namespace PlotLine.Services;

public interface IAssetService
{
    Task<StoryAssetListViewModel> GetAssetsAsync(int projectId);
    Task<StoryAssetEditViewModel> GetCreateAssetAsync(int projectId);
    Task<StoryAssetEditViewModel> GetEditAssetAsync(int storyAssetId);
    Task<StoryAssetDetailViewModel> GetAssetDetailAsync(int storyAssetId);
    Task<int> SaveAssetAsync(StoryAssetEditViewModel model);
    Task ArchiveAssetAsync(int storyAssetId);

    Task<int> AddAssetEventAsync(AssetEventCreateViewModel model);
    Task DeleteAssetEventAsync(int assetEventId);

    Task<int> AddCustodyEventAsync(AssetCustodyCreateViewModel model);
    Task DeleteCustodyEventAsync(int assetCustodyEventId);

    Task<int> SaveDependencyAsync(AssetDependencyEditViewModel model);
    Task DeleteDependencyAsync(int assetDependencyId);
    /// <summary>
    /// It checks an asset in a scene against an optional target state id and returns the issues it
    /// finds as a list.
    /// </summary>
    Task<IReadOnlyList<AssetDependencyIssue>> CheckDependencyIssuesAsync(int storyAssetId, int sceneId, int? toStateId);
}
