/*
 * Serves a project's plot line pages through IPlotService: list, create, edit, save and archive.
 * Each GET returns 404 when the service gives back null, and Create reuses the Edit view. Each
 * successful post redirects to the project's plot line list.
 */
using Microsoft.AspNetCore.Mvc;
using PlotLine.Services;
using PlotLine.ViewModels;

namespace PlotLine.Controllers;

public sealed class PlotLinesController(IPlotService plots) : Controller
{
    public async Task<IActionResult> Index(int projectId)
    {
        var model = await plots.GetPlotLinesAsync(projectId);
        return model is null ? NotFound() : View(model);
    }

    public async Task<IActionResult> Create(int projectId)
    {
        var model = await plots.GetCreatePlotLineAsync(projectId);
        // Create and Edit share one view, so a new plot line appears in the Edit form with
        // PlotLineID 0.
        return model is null ? NotFound() : View("Edit", model);
    }

    public async Task<IActionResult> Edit(int id)
    {
        var model = await plots.GetEditPlotLineAsync(id);
        return model is null ? NotFound() : View(model);
    }

    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> Save(PlotLineEditViewModel model)
    {
        if (!ModelState.IsValid)
        {
            // An invalid form is shown again with the posted values, and nothing is saved. The
            // project and the option lists are not posted, so they come from a fresh form.
            var form = model.PlotLineID == 0 ? await plots.GetCreatePlotLineAsync(model.ProjectID) : await plots.GetEditPlotLineAsync(model.PlotLineID);
            // The form is the create form when PlotLineID is 0 and the edit form for that ID
            // otherwise. A null form, such as one for an unknown ID, gives 404 instead of the
            // page.
            if (form is null)
            {
                return NotFound();
            }

            (model.Project, model.PlotLineTypes, model.BookOptions, model.ParentPlotLineOptions) = (form.Project, form.PlotLineTypes, form.BookOptions, form.ParentPlotLineOptions);
            return View("Edit", model);
        }

        await plots.SavePlotLineAsync(model);
        return RedirectToAction(nameof(Index), new { projectId = model.ProjectID });
    }

    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> Archive(int id, int projectId)
    {
        await plots.ArchivePlotLineAsync(id);
        // TempData survives the redirect, so the message can be read on the list page that
        // follows.
        TempData["ArchiveMessage"] = "Plot line archived. You can restore it from Archived Items.";

        return RedirectToAction(nameof(Index), new { projectId });
    }
}
