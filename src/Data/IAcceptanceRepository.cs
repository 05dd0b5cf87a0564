/*
 * Declares one asynchronous query for the phase 1 acceptance checklist, optionally limited to a
 * project.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using PlotLine.Models;

namespace PlotLine.Data;

public interface IAcceptanceRepository
{
    Task<IReadOnlyList<Phase1AcceptanceChecklistItem>> GetPhase1ChecklistAsync(int? projectId);
}
