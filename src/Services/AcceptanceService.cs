/*
 * Builds the phase 1 acceptance checklist page for one project, along with a dropdown of every
 * project. It loads the project list once and picks the requested project, or the first project
 * when none is requested. It then uses the resulting id both to mark the selected dropdown entry
 * and to load the checklist items.
 */
using Microsoft.AspNetCore.Mvc.Rendering;
using PlotLine.Data;
using PlotLine.ViewModels;

namespace PlotLine.Services;

public sealed class AcceptanceService(IProjectRepository projects, IAcceptanceRepository acceptance) : IAcceptanceService
{
    public async Task<Phase1AcceptanceViewModel> GetPhase1ChecklistAsync(int? projectId)
    {
        var projectRows = await projects.ListAsync();
        var selectedProject = projectId is null
            ? projectRows.FirstOrDefault()
            : projectRows.FirstOrDefault(x => x.ProjectID == projectId.Value);
        // An id that was requested but not found is kept as it is. ProjectName is then null, no
        // option is selected, and the checklist is still fetched for that id. When no id is given
        // and there are no projects, the id becomes null.
        var effectiveProjectId = projectId ?? selectedProject?.ProjectID;

        return new Phase1AcceptanceViewModel
        {
            ProjectID = effectiveProjectId,
            ProjectName = selectedProject?.ProjectName,
            ProjectOptions = projectRows.Select(project => new SelectListItem(
                project.ProjectName,
                project.ProjectID.ToString(),
                project.ProjectID == effectiveProjectId)).ToList(),
            Items = await acceptance.GetPhase1ChecklistAsync(effectiveProjectId)
        };
    }
}
