/*
 * Serves chapter pages through IChapterService, mapping a null view model to 404 and showing
 * Create in the Edit view. Save redirects to the chapter's Details page, and Archive returns to
 * the parent book, whose id comes from the posted form.
 */
using Microsoft.AspNetCore.Mvc;
using PlotLine.Services;
using PlotLine.ViewModels;

namespace PlotLine.Controllers;

public sealed class ChaptersController(IChapterService chapters) : Controller
{
    public async Task<IActionResult> Details(int id)
    {
        var model = await chapters.GetDetailAsync(id);
        return model is null ? NotFound() : View(model);
    }

    public async Task<IActionResult> Create(int bookId)
    {
        var model = await chapters.GetCreateAsync(bookId);
        return model is null ? NotFound() : View("Edit", model);
    }

    public async Task<IActionResult> Edit(int id)
    {
        var model = await chapters.GetEditAsync(id);
        return model is null ? NotFound() : View(model);
    }

    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> Save(ChapterEditViewModel model)
    {
        if (!ModelState.IsValid)
        {
            // The revision statuses and the book context are not posted, so they come from a fresh
            // form for the same book.
            var form = await chapters.GetCreateAsync(model.BookID);
            if (form is null)
            {
                // A book id that no longer resolves ends in 404 rather than in a form with empty
                // lists.
                return NotFound();
            }

            model.RevisionStatuses = form.RevisionStatuses;
            model.Book = form.Book;
            model.Project = form.Project;
            return View("Edit", model);
        }

        // The redirect uses the id that SaveAsync returns rather than anything read from the
        // posted model, so a chapter that was just created also lands on its own page.
        var chapterId = await chapters.SaveAsync(model);
        return RedirectToAction(nameof(Details), new { id = chapterId });
    }

    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> Archive(int id, int bookId)
    {
        await chapters.ArchiveAsync(id);
        TempData["ArchiveMessage"] = "Chapter archived. You can restore it from Archived Items.";
        return RedirectToAction("Details", "Books", new { id = bookId });
    }
}
