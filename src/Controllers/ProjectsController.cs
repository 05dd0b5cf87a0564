/*
 * Lists, shows, creates, edits, saves and archives projects through IProjectService. Create shows
 * the Edit view, and GET actions for a single project return 404 on a null model.
 */
using Microsoft.AspNetCore.Mvc;
using PlotLine.Services;
using PlotLine.ViewModels;

namespace PlotLine.Controllers;

public sealed class ProjectsController(IProjectService projects) : Controller
{
    public async Task<IActionResult> Index()
    {
        return View(await projects.ListAsync());
    }

    public async Task<IActionResult> Details(int id)
    {
        var model = await projects.GetDetailAsync(id);
        return model is null ? NotFound() : View(model);
    }

    public async Task<IActionResult> Create()
    {
        return View("Edit", await projects.GetCreateAsync());
    }

    public async Task<IActionResult> Edit(int id)
    {
        var model = await projects.GetEditAsync(id);
        return model is null ? NotFound() : View(model);
    }

    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> Save(ProjectEditViewModel model)
    {
        if (!ModelState.IsValid)
        {
            // Only a new project (ProjectID 0) has its genre preset options filled in again. An
            // existing project's form is shown as posted.
            if (model.ProjectID == 0)
            {
                await projects.PopulateGenrePresetOptionsAsync(model);
            }

            return View("Edit", model);
        }

        // SaveAsync returns the project's ID, which the redirect to Details uses for both new and
        // existing projects.
        var projectId = await projects.SaveAsync(model);
        return RedirectToAction(nameof(Details), new { id = projectId });
    }

    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> Archive(int id)
    {
        await projects.ArchiveAsync(id);
        TempData["ArchiveMessage"] = "Project archived. You can restore it from Archived Items.";
        return RedirectToAction(nameof(Index));
    }
}
