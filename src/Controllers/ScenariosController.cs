/*
 * Runs the scenario workflow through IScenarioService: list, create, a timeline where scenes are
 * moved, validation, comparison, applying a scenario to the main story order, and archiving. Most
 * posts redirect to the scenario's Timeline and leave a result in TempData["ScenarioMessage"].
 * Applying requires the posted confirmation to match fixed text.
 */
using Microsoft.AspNetCore.Mvc;
using PlotLine.Services;
using PlotLine.ViewModels;

namespace PlotLine.Controllers;

public sealed class ScenariosController(IScenarioService scenarios) : Controller
{
    /// <summary>
    /// Apply compares the posted confirmation to this text with an ordinal match, so any change in
    /// case, spacing or punctuation blocks the apply.
    /// </summary>
    private const string ConfirmationText = "This will replace the current scene order with the scenario order. Continue?";

    public async Task<IActionResult> Index(int projectId)
    {
        var model = await scenarios.ListAsync(projectId);
        return model is null ? NotFound() : View(model);
    }

    public async Task<IActionResult> Create(int projectId, int? bookId)
    {
        var model = await scenarios.GetCreateAsync(projectId, bookId);
        return model is null ? NotFound() : View(model);
    }

    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> Create(ScenarioCreateViewModel model)
    {
        // Only the name is checked here, and an empty or whitespace-only name shows the form again
        // with the error.
        if (string.IsNullOrWhiteSpace(model.ScenarioName))
        {
            ModelState.AddModelError(nameof(model.ScenarioName), "Scenario name is required.");
            var repopulated = await scenarios.GetCreateAsync(model.ProjectID, model.BookID);
            // Book options are rebuilt from the service, with an empty list when it returns null.
            model.BookOptions = repopulated?.BookOptions ?? [];
            return View(model);
        }

        var scenarioId = await scenarios.CreateAsync(model);
        return RedirectToAction(nameof(Timeline), new { id = scenarioId });
    }

    public async Task<IActionResult> Timeline(int id)
    {
        var model = await scenarios.GetTimelineAsync(id);
        return model is null ? NotFound() : View(model);
    }

    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> MoveScene(
        int scenarioId,
        int sceneId,
        int? anchorSceneId,
        int? targetChapterId,
        string position)
    {
        // position and the optional anchor scene and target chapter go to the service as posted,
        // and the page returns to this scenario's Timeline.
        await scenarios.MoveSceneAsync(scenarioId, sceneId, anchorSceneId, targetChapterId, position);
        return RedirectToAction(nameof(Timeline), new { id = scenarioId });
    }

    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> Validate(int id)
    {
        var warningCount = await scenarios.ValidateAsync(id);
        // The plural depends on the count: 1 gives "1 warning", while 0 or 3 give "0 warnings" or
        // "3 warnings".
        TempData["ScenarioMessage"] = $"Scenario validation found {warningCount} warning{(warningCount == 1 ? "" : "s")}.";
        return RedirectToAction(nameof(Timeline), new { id });
    }

    public async Task<IActionResult> Compare(int id)
    {
        var model = await scenarios.CompareAsync(id);
        return model is null ? NotFound() : View(model);
    }

    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> Apply(int id, string confirmation)
    {
        // A wrong confirmation leaves the scenario unapplied and returns to Compare instead of
        // Timeline.
        if (!string.Equals(confirmation, ConfirmationText, StringComparison.Ordinal))
        {
            TempData["ScenarioMessage"] = "Scenario was not applied. Use the exact confirmation text.";
            return RedirectToAction(nameof(Compare), new { id });
        }

        await scenarios.ApplyAsync(id);
        TempData["ScenarioMessage"] = "Scenario applied to the main story order.";
        return RedirectToAction(nameof(Timeline), new { id });
    }

    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> Archive(int id, int projectId)
    {
        await scenarios.ArchiveAsync(id);
        TempData["ArchiveMessage"] = "Scenario archived. You can restore it from Archived Items.";
        return RedirectToAction(nameof(Index), new { projectId });
    }
}
