/*
 * Gathers a location's detail page: its project, child locations, relationships, scenes,
 * characters and assets, plus a blank relationship form and the dropdown options that form needs.
 * The edit model holds the two location IDs, a relationship type, an optional strength and
 * independent yes/no flags for hearing, seeing and direct travel.
 */
using Microsoft.AspNetCore.Mvc.Rendering;
using PlotLine.Models;

namespace PlotLine.ViewModels;

public sealed class LocationDetailViewModel
{
    public Project Project { get; set; } = new();

    public LocationItem Location { get; set; } = new();

    public IReadOnlyList<LocationItem> ChildLocations { get; set; } = [];

    public IReadOnlyList<LocationRelationship> Relationships { get; set; } = [];

    public IReadOnlyList<Scene> Scenes { get; set; } = [];

    public IReadOnlyList<SceneCharacter> Characters { get; set; } = [];

    public IReadOnlyList<SceneAssetLocation> Assets { get; set; } = [];

    /// <summary>
    /// A fresh instance, so its IDs start at zero and every flag is false until it is filled in.
    /// </summary>
    public LocationRelationshipEditViewModel NewRelationship { get; set; } = new();

    public IReadOnlyList<SelectListItem> LocationOptions { get; set; } = [];

    public IReadOnlyList<SelectListItem> RelationshipTypeOptions { get; set; } = [];
}

public sealed class LocationRelationshipEditViewModel
{
    public int LocationRelationshipID { get; set; }

    public int ProjectID { get; set; }

    public int FromLocationID { get; set; }

    public int ToLocationID { get; set; }

    public int LocationRelationshipTypeID { get; set; }

    public bool IsBidirectional { get; set; }

    public int? Strength { get; set; }

    public bool CanHearNormalSpeech { get; set; }

    public bool CanHearLoudNoise { get; set; }

    public bool CanSeeMovement { get; set; }

    public bool CanSeeClearly { get; set; }

    public bool CanTravelDirectly { get; set; }

    public string? Notes { get; set; }
}
