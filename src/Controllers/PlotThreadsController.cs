/*
 * Serves a project's plot thread pages through IPlotService, in the same shape as the plot line
 * pages. GET actions return 404 on a null model, Create uses the Edit view, and posts redirect to
 * the project's thread list.
 */
using Microsoft.AspNetCore.Mvc;
using PlotLine.Services;
using PlotLine.ViewModels;

namespace PlotLine.Controllers;

public sealed class PlotThreadsController(IPlotService plots) : Controller
{
    public async Task<IActionResult> Index(int projectId)
    {
        var model = await plots.GetPlotThreadsAsync(projectId);
        return model is null ? NotFound() : View(model);
    }

    /// <summary>
    /// plotLineId is optional and goes to the service with the project, so a create request may
    /// name a plot line or none.
    /// </summary>
    public async Task<IActionResult> Create(int projectId, int? plotLineId)
    {
        var model = await plots.GetCreatePlotThreadAsync(projectId, plotLineId);
        return model is null ? NotFound() : View("Edit", model);
    }

    public async Task<IActionResult> Edit(int id)
    {
        var model = await plots.GetEditPlotThreadAsync(id);
        return model is null ? NotFound() : View(model);
    }

    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> Save(PlotThreadEditViewModel model)
    {
        if (!ModelState.IsValid)
        {
            // An invalid form is shown again with the posted values, and nothing is saved. The
            // project and the option lists are not posted, so they come from a fresh form.
            var form = await plots.GetCreatePlotThreadAsync(model.ProjectID, model.PlotLineID);
            // The fresh form is the create form, built from the posted ProjectID and PlotLineID
            // for new and existing threads alike. Only its project and option lists are copied
            // onto the posted model.
            if (form is null)
            {
                return NotFound();
            }

            (model.Project, model.PlotLineOptions, model.ThreadTypeOptions, model.ThreadStatusOptions, model.SceneOptions) = (form.Project, form.PlotLineOptions, form.ThreadTypeOptions, form.ThreadStatusOptions, form.SceneOptions);
            return View("Edit", model);
        }

        await plots.SavePlotThreadAsync(model);
        return RedirectToAction(nameof(Index), new { projectId = model.ProjectID });
    }

    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> Archive(int id, int projectId)
    {
        await plots.ArchivePlotThreadAsync(id);
        TempData["ArchiveMessage"] = "Plot thread archived. You can restore it from Archived Items.";

        // projectId comes from the post only to pick the list page to return to.
        return RedirectToAction(nameof(Index), new { projectId });
    }
}
