/*
 * Renders the phase-one checklist view from the acceptance service, with an optional project id
 * passed straight through.
 */
using Microsoft.AspNetCore.Mvc;
using PlotLine.Services;

namespace PlotLine.Controllers;

public sealed class AcceptanceController : Controller
{
    private readonly IAcceptanceService _acceptance;
    public AcceptanceController(IAcceptanceService acceptance) => _acceptance = acceptance;

    public async Task<IActionResult> Phase1(int? projectId) => View(await _acceptance.GetPhase1ChecklistAsync(projectId));
}
