/*
 * Declares one async call that builds a phase-one acceptance checklist view model, with an
 * optional project.
 */
using PlotLine.ViewModels;

namespace PlotLine.Services;

public interface IAcceptanceService
{
    Task<Phase1AcceptanceViewModel> GetPhase1ChecklistAsync(int? projectId);
}
