/*
 * Form data linking the current scene to a related scene, with a dependency type, a hard flag, an
 * optional description and optional return IDs.
 */
using PlotLine.Models;

namespace PlotLine.ViewModels;

public sealed class SceneDependencyCreateViewModel
{
    public int SceneDependencyID { get; set; }

    public int ProjectID { get; set; }

    public int CurrentSceneID { get; set; }

    public int RelatedSceneID { get; set; }

    public int SceneDependencyTypeID { get; set; }

    public bool IsHardDependency { get; set; }

    public string? Description { get; set; }

    /// <summary>
    /// Starts as CurrentDependsOnRelated unless it is set.
    /// </summary>
    public string Direction { get; set; } = "CurrentDependsOnRelated";

    public int? ReturnProjectID { get; set; }

    public int? ReturnBookID { get; set; }
}
