/*
 * Data for the story asset pages: the asset list, the edit form, the detail page with dependencies
 * and custody history, and scene-keyed create models for asset events, custody changes and asset
 * locations. Display models start with blank Project and Asset objects and empty lists. Create
 * models use plain ints, which default to 0, for values they expect, and int? where a value may be
 * absent.
 */
using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Mvc.Rendering;
using PlotLine.Models;

namespace PlotLine.ViewModels;

public sealed class StoryAssetListViewModel
{
    public Project Project { get; set; } = new();

    public IReadOnlyList<StoryAsset> Assets { get; set; } = [];

    public IReadOnlyList<SelectListItem> AssetDependencyTypeOptions { get; set; } = [];

    public IReadOnlyList<SelectListItem> AssetStateOptions { get; set; } = [];
}

/// <summary>
/// AssetName is required and capped at 200 characters; AssetKindID is a plain int with no Required
/// attribute and defaults to 0.
/// </summary>
public sealed class StoryAssetEditViewModel
{
    public int StoryAssetID { get; set; }

    public int ProjectID { get; set; }

    [Display(Name = "Kind")]
    public int AssetKindID { get; set; }

    [Display(Name = "Asset name")]
    [Required]
    [StringLength(200)]
    public string AssetName { get; set; } = string.Empty;

    public string? Description { get; set; }

    [Display(Name = "Current state")]
    public int? CurrentStateID { get; set; }

    [Display(Name = "Current location")]
    public int? CurrentLocationID { get; set; }

    /// <summary>
    /// Validation keeps this within 1 to 10; a new model starts at 5.
    /// </summary>
    [Range(1, 10)]
    public int Importance { get; set; } = 5;

    [Display(Name = "Resolved")]
    public bool IsResolved { get; set; }

    [Display(Name = "Show in Quick Add Bar")]
    public bool ShowInQuickAddBar { get; set; }

    public Project? Project { get; set; }

    public IReadOnlyList<SelectListItem> AssetKindOptions { get; set; } = [];

    public IReadOnlyList<SelectListItem> AssetStateOptions { get; set; } = [];

    public IReadOnlyList<SelectListItem> LocationOptions { get; set; } = [];
}

/// <summary>
/// The detail page's asset with its events, dependencies and custody events, plus a blank
/// NewDependency form and option lists for choosing assets, dependency types and states.
/// </summary>
public sealed class StoryAssetDetailViewModel
{
    public Project Project { get; set; } = new();

    public StoryAsset Asset { get; set; } = new();

    public IReadOnlyList<StoryAsset> ProjectAssets { get; set; } = [];

    public IReadOnlyList<AssetEvent> Events { get; set; } = [];

    public IReadOnlyList<AssetDependency> Dependencies { get; set; } = [];

    public IReadOnlyList<AssetCustodyEvent> CustodyEvents { get; set; } = [];

    public AssetDependencyEditViewModel NewDependency { get; set; } = new();

    public IReadOnlyList<SelectListItem> AssetOptions { get; set; } = [];

    public IReadOnlyList<SelectListItem> AssetDependencyTypeOptions { get; set; } = [];

    public IReadOnlyList<SelectListItem> AssetStateOptions { get; set; } = [];
}

/// <summary>
/// Records an asset event in a scene. StoryAssetID is optional and sits beside NewAssetName and
/// NewAssetKindID, and FromStateID and ToStateID are optional independently of each other.
/// </summary>
public sealed class AssetEventCreateViewModel
{
    public int SceneID { get; set; }

    /// <summary>
    /// The project a new asset is created in; the return project stands in when it is not posted.
    /// </summary>
    public int? ProjectID { get; set; }

    public int? StoryAssetID { get; set; }

    public string? NewAssetName { get; set; }

    public int? NewAssetKindID { get; set; }

    public int AssetEventTypeID { get; set; }

    public string EventTitle { get; set; } = string.Empty;

    public int? FromStateID { get; set; }

    public int? ToStateID { get; set; }

    public string? EventDescription { get; set; }

    public int? ReturnProjectID { get; set; }

    public int? ReturnBookID { get; set; }
}

public sealed class AssetCustodyCreateViewModel
{
    public int SceneID { get; set; }

    public int StoryAssetID { get; set; }

    public int AssetCustodyEventTypeID { get; set; }

    public int CustodyRoleID { get; set; }

    /// <summary>
    /// A mutable List&lt;int&gt;, unlike the read-only lists elsewhere, and it starts empty;
    /// CustodianNames is a separate free-text string.
    /// </summary>
    public List<int> CustodianCharacterIds { get; set; } = [];

    public string CustodianNames { get; set; } = string.Empty;

    public string? Description { get; set; }

    public int? ReturnProjectID { get; set; }

    public int? ReturnBookID { get; set; }
}

public sealed class SceneAssetLocationCreateViewModel
{
    public int SceneAssetLocationID { get; set; }

    public int SceneID { get; set; }

    public int StoryAssetID { get; set; }

    public int LocationID { get; set; }

    /// <summary>
    /// Starts true rather than at the bool default of false.
    /// </summary>
    public bool UpdateCurrentLocation { get; set; } = true;

    public string? Description { get; set; }

    public int? ReturnProjectID { get; set; }

    public int? ReturnBookID { get; set; }
}

/// <summary>
/// One dependency from a source asset to a target asset; the two state ids are optional and
/// independent of each other.
/// </summary>
public sealed class AssetDependencyEditViewModel
{
    public int AssetDependencyID { get; set; }

    public int ProjectID { get; set; }

    public int SourceAssetID { get; set; }

    public int TargetAssetID { get; set; }

    public int AssetDependencyTypeID { get; set; }

    public int? SourceRequiredStateID { get; set; }

    public int? TargetBlockedStateID { get; set; }

    public string? Description { get; set; }
}
