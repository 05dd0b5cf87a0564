/*
 * Manages a project's scene metric types through ISceneMetricTypeService. Index and Edit load view
 * models and return 404 on null. The posts save, add missing defaults, toggle the active state,
 * reorder or remove, then redirect to Index with a one-line result in
 * TempData["ProjectMetricMessage"]. Save checks the range itself before the service sees the
 * model.
 */
using Microsoft.AspNetCore.Mvc;
using PlotLine.Services;
using PlotLine.ViewModels;

namespace PlotLine.Controllers;

public sealed class ProjectMetricsController(ISceneMetricTypeService metrics) : Controller
{
    public async Task<IActionResult> Index(int projectId)
    {
        var model = await metrics.GetAsync(projectId);
        return model is null ? NotFound() : View(model);
    }

    public async Task<IActionResult> Edit(int projectId, int id)
    {
        var model = await metrics.GetEditAsync(projectId, id);
        return model is null ? NotFound() : View(model);
    }

    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> Save(SceneMetricTypeEditViewModel model)
    {
        // The range must strictly increase: MinValue 5 with MaxValue 5 fails here, as does
        // MinValue 10 with MaxValue 1.
        if (!(model.MinValue < model.MaxValue))
        {
            ModelState.AddModelError(nameof(model.MaxValue), "Maximum value must be greater than minimum value.");
        }

        // Both bounds are inclusive, so with a range of 0 to 10 a default of 0 or 10 passes and 11
        // fails. With a reversed range such as 10 to 1, a default of 5 adds both errors.
        if (model.DefaultValue < model.MinValue || model.DefaultValue > model.MaxValue)
        {
            ModelState.AddModelError(nameof(model.DefaultValue), "Default value must sit inside the metric range.");
        }

        if (!ModelState.IsValid)
        {
            // A new metric (MetricTypeID 0) is shown in the Edit view too, with its posted values
            // and model errors.
            return View("Edit", model);
        }

        await metrics.SaveAsync(model);
        // The message is chosen from MetricTypeID as it reads after SaveAsync returns.
        TempData["ProjectMetricMessage"] = model.MetricTypeID == 0 ? "Scene metric added." : "Scene metric updated.";

        return RedirectToAction(nameof(Index), new { projectId = model.ProjectID });
    }

    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> AddMissingDefaults(int projectId)
    {
        await metrics.AddMissingDefaultsAsync(projectId);
        TempData["ProjectMetricMessage"] = "Missing default scene metrics added.";

        return RedirectToAction(nameof(Index), new { projectId });
    }

    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> SetActive(int projectId, int id, bool isActive)
    {
        var updated = await metrics.SetActiveAsync(projectId, id, isActive);
        // The message is chosen from both flags, so updated false with isActive true reads "Metric
        // could not be reactivated."
        TempData["ProjectMetricMessage"] = updated ?
            isActive ? "Metric reactivated." : "Metric deactivated." :
            isActive ? "Metric could not be reactivated." : "Metric could not be deactivated.";

        return RedirectToAction(nameof(Index), new { projectId });
    }

    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> Move(int projectId, int id, string direction)
    {
        // Any direction other than "up" in any case, null included, becomes "Down". For example
        // "UP" gives "Up" and "left" gives "Down", so the service only ever receives these two
        // values.
        direction = string.Equals(direction, "Up", StringComparison.OrdinalIgnoreCase) ? "Up" : "Down";
        var moved = await metrics.MoveAsync(projectId, id, direction);
        TempData["ProjectMetricMessage"] = moved ?
            $"Metric moved {direction.ToLowerInvariant()}." :
            $"Metric could not be moved {direction.ToLowerInvariant()} because it is already at the edge of its group.";

        return RedirectToAction(nameof(Index), new { projectId });
    }

    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> Remove(int projectId, int id)
    {
        var removed = await metrics.RemoveUnusedAsync(projectId, id);
        TempData["ProjectMetricMessage"] = removed ?
            "Unused metric removed." :
            "Metric cannot be removed because scene values exist or the metric is still active.";

        return RedirectToAction(nameof(Index), new { projectId });
    }
}
