/*
 * Shows the continuity warnings dashboard and runs validation and warning state changes through
 * the injected validation service. Index passes its filters straight to GetDashboardAsync with a
 * null summary. ValidateProject and ValidateBook first run validation, hand its summary to the
 * same call and render the Index view directly rather than redirecting. Scene validation, dismiss
 * and mark-intentional redirect either to the timeline with the scene selected or back to the
 * dashboard, and Restore reopens the dashboard with dismissed and intentional warnings included.
 */
using Microsoft.AspNetCore.Mvc;
using PlotLine.Services;
using PlotLine.ViewModels;

namespace PlotLine.Controllers;

public sealed class WarningsController : Controller
{
    private readonly IContinuityValidationService _validation;

    public WarningsController(IContinuityValidationService validation)
    {
        _validation = validation;
    }

    public async Task<IActionResult> Index(int projectId, int? bookId, int? sceneId, int? warningTypeId, int? warningSeverityId, string? entityType, bool includeDismissed = false, bool includeIntentional = false)
    {
        // The last argument is the validation summary; plain browsing has none to show.
        var model = await _validation.GetDashboardAsync(projectId, bookId, sceneId, warningTypeId, warningSeverityId, entityType, includeDismissed, includeIntentional, null);
        return model is null ? NotFound() : View(model);
    }

    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> ValidateProject(int projectId, int? bookId)
    {
        var summary = await _validation.ValidateProjectAsync(projectId);
        // The dashboard is loaded after validation so it reflects the warnings just produced, with
        // all filters cleared and dismissed or intentional warnings hidden.
        var model = await _validation.GetDashboardAsync(projectId, bookId, null, null, null, null, false, false, summary);
        // The view name is given because the action name differs. The summary exists only in this
        // rendered response and is not carried through a redirect.
        return model is null ? NotFound() : View("Index", model);
    }

    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> ValidateBook(int projectId, int bookId)
    {
        var summary = await _validation.ValidateBookAsync(bookId);
        var model = await _validation.GetDashboardAsync(projectId, bookId, null, null, null, null, false, false, summary);
        return model is null ? NotFound() : View("Index", model);
    }

    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> ValidateScene(int projectId, int? bookId, int sceneId, bool returnToTimeline = false)
    {
        await _validation.ValidateSceneAsync(sceneId);
        // The scene ID is always present here, so returnToTimeline alone picks the target.
        return returnToTimeline
            ? RedirectToAction("Index", "Timeline", new { projectId, bookId, selectedSceneId = sceneId })
            : RedirectToAction(nameof(Index), new { projectId, bookId, sceneId });
    }

    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> Dismiss(int id, int projectId, int? bookId, int? sceneId, bool returnToTimeline = false)
    {
        await _validation.DismissAsync(id);
        return RedirectAfterAction(projectId, bookId, sceneId, returnToTimeline);
    }

    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> MarkIntentional(int id, int projectId, int? bookId, int? sceneId, bool returnToTimeline = false)
    {
        await _validation.MarkIntentionalAsync(id);
        return RedirectAfterAction(projectId, bookId, sceneId, returnToTimeline);
    }

    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> Restore(int id, int projectId, int? bookId, int? sceneId)
    {
        await _validation.RestoreAsync(id);
        // Both include flags are set so the list shows warnings in every state after a restore.
        return RedirectToAction(nameof(Index), new { projectId, bookId, sceneId, includeDismissed = true, includeIntentional = true });
    }

    private IActionResult RedirectAfterAction(int projectId, int? bookId, int? sceneId, bool returnToTimeline)
    {
        // Returning to the timeline needs a scene to select. Without sceneId the user goes back to
        // the dashboard even when returnToTimeline is true.
        if (returnToTimeline && sceneId.HasValue)
        {
            return RedirectToAction("Index", "Timeline", new { projectId, bookId, selectedSceneId = sceneId.Value });
        }

        return RedirectToAction(nameof(Index), new { projectId, bookId, sceneId });
    }
}
