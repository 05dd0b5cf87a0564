/*
 * Serves the writer workspace: a dashboard for an optional project, a chapter workflow page looked
 * up by ID that returns 404 when missing, and a chapter goal post that saves through the service
 * and redirects back to that chapter's page.
 */
using Microsoft.AspNetCore.Mvc;
using PlotLine.Services;
using PlotLine.ViewModels;

namespace PlotLine.Controllers;

public sealed class WriterController : Controller
{
    private readonly IWriterWorkspaceService _writerWorkspace;

    public WriterController(IWriterWorkspaceService writerWorkspace)
    {
        _writerWorkspace = writerWorkspace;
    }

    public async Task<IActionResult> Index(int? projectId)
    {
        var model = await _writerWorkspace.GetDashboardAsync(projectId);
        // The model goes to the view without a null check, and projectId may be null.
        return View(model);
    }

    public async Task<IActionResult> Chapter(int id)
    {
        var model = await _writerWorkspace.GetChapterWorkflowAsync(id);
        return model is null ? NotFound() : View(model);
    }

    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> SaveChapterGoal(ChapterGoalEditViewModel model)
    {
        await _writerWorkspace.SaveChapterGoalAsync(model);
        // Redirect after post reloads the chapter page identified by the posted ChapterID.
        return RedirectToAction(nameof(Chapter), new { id = model.ChapterID });
    }
}
