/*
 * Serves book pages by asking IBookService for a view model and answering 404 when it returns
 * null. Create reuses the Edit view, and both forms post to Save, which redirects to the saved
 * book's Details using the id that SaveAsync returns.
 */
using Microsoft.AspNetCore.Mvc;
using PlotLine.Services;
using PlotLine.ViewModels;

namespace PlotLine.Controllers;

public sealed class BooksController(IBookService books) : Controller
{
    public async Task<IActionResult> Details(int id)
    {
        var model = await books.GetDetailAsync(id);
        return model is null ? NotFound() : View(model);
    }

    public async Task<IActionResult> Create(int projectId)
    {
        var model = await books.GetCreateAsync(projectId);
        return model is null ? NotFound() : View("Edit", model);
    }

    public async Task<IActionResult> Edit(int id)
    {
        var model = await books.GetEditAsync(id);
        return model is null ? NotFound() : View(model);
    }

    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> Save(BookEditViewModel model)
    {
        if (!ModelState.IsValid)
        {
            // Invalid input re-renders Edit with the posted model exactly as it arrived; nothing
            // is fetched again, unlike in the chapter and location controllers.
            return View("Edit", model);
        }

        var bookId = await books.SaveAsync(model);
        return RedirectToAction(nameof(Details), new { id = bookId });
    }

    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> Archive(int id, int projectId)
    {
        await books.ArchiveAsync(id);
        TempData["ArchiveMessage"] = "Book archived. You can restore it from Archived Items.";
        // The redirect goes back to the project page using the posted projectId, because the book
        // is not looked up again after archiving.
        return RedirectToAction("Details", "Projects", new { id = projectId });
    }
}
