using Microsoft.AspNetCore.Mvc.Rendering;
using PlotLine.Models;

namespace PlotLine.ViewModels;

public sealed class PlotThreadEditViewModel
{
    public int PlotThreadID { get; set; }
    public int ProjectID { get; set; }
    public int PlotLineID { get; set; }
    public string ThreadTitle { get; set; } = string.Empty;
    public int ThreadTypeID { get; set; }
    public int ThreadStatusID { get; set; }
    public int Importance { get; set; }
    public string? Summary { get; set; }
    public int? IntroducedSceneID { get; set; }
    public int? PlannedResolutionSceneID { get; set; }
    public int? ActualResolutionSceneID { get; set; }
    public Project? Project { get; set; }
    public IReadOnlyList<SelectListItem> PlotLineOptions { get; set; } = Array.Empty<SelectListItem>();
    public IReadOnlyList<SelectListItem> ThreadTypeOptions { get; set; } = Array.Empty<SelectListItem>();
    public IReadOnlyList<SelectListItem> ThreadStatusOptions { get; set; } = Array.Empty<SelectListItem>();
    public IReadOnlyList<SelectListItem> SceneOptions { get; set; } = Array.Empty<SelectListItem>();
}
