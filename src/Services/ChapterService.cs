/*
 * Builds the chapter detail page and the chapter create and edit forms, and saves and archives
 * chapters. Each read walks up from chapter to book to project, one lookup at a time, and returns
 * null as soon as a required link is missing. Both forms get their revision status options from
 * the full lookup set. ToSelectList is the shared helper that the other services also use to turn
 * rows into dropdown options.
 */
using Microsoft.AspNetCore.Mvc.Rendering;
using PlotLine.Data;
using PlotLine.Models;
using PlotLine.ViewModels;

namespace PlotLine.Services;

/// <summary>
/// Chapters within a book, each with its scenes in order.
/// </summary>
public sealed class ChapterService(
    IChapterRepository chapters,
    IBookRepository books,
    IProjectRepository projects,
    ISceneRepository scenes,
    ILookupRepository lookups) : IChapterService
{
    /// <summary>
    /// Builds select options from any rows, in the order given, with none selected.
    /// </summary>
    public static IReadOnlyList<SelectListItem> ToSelectList<T>(IEnumerable<T> items, Func<T, int> value, Func<T, string> text) =>
        items.Select(x => new SelectListItem(text(x), value(x).ToString())).ToList();

    public async Task<ChapterDetailViewModel?> GetDetailAsync(int chapterId)
    {
        var chapter = await chapters.GetAsync(chapterId);
        var book = chapter is null ? null : await books.GetAsync(chapter.BookID);
        var project = book is null ? null : await projects.GetAsync(book.ProjectID);
        // Scenes are fetched only when chapter, book and project were all found; otherwise the
        // ternary returns null before that await runs.
        return chapter is null || book is null || project is null
            ? null
            : new ChapterDetailViewModel { Project = project, Book = book, Chapter = chapter, Scenes = await scenes.ListByChapterAsync(chapterId) };
    }

    public async Task<ChapterEditViewModel?> GetCreateAsync(int bookId)
    {
        var book = await books.GetAsync(bookId);
        if (book is null)
        {
            return null;
        }

        // The new chapter form starts with only its book, project and status options; the other
        // fields keep their defaults.
        return new ChapterEditViewModel
        {
            BookID = bookId,
            Book = book,
            Project = await projects.GetAsync(book.ProjectID),
            RevisionStatuses = await RevisionStatusOptionsAsync()
        };
    }

    public async Task<ChapterEditViewModel?> GetEditAsync(int chapterId)
    {
        var chapter = await chapters.GetAsync(chapterId);
        var book = chapter is null ? null : await books.GetAsync(chapter.BookID);
        if (chapter is null || book is null)
        {
            return null;
        }

        // Every stored field is copied into the form, and the project is fetched from the book's
        // ProjectID.
        return new ChapterEditViewModel
        {
            ChapterID = chapter.ChapterID,
            BookID = chapter.BookID,
            ChapterNumber = chapter.ChapterNumber,
            ChapterTitle = chapter.ChapterTitle,
            Summary = chapter.Summary,
            RevisionStatusID = chapter.RevisionStatusID,
            Book = book,
            Project = await projects.GetAsync(book.ProjectID),
            RevisionStatuses = await RevisionStatusOptionsAsync()
        };
    }

    /// <summary>
    /// Maps the form back onto a Chapter field by field and returns the repository's integer result
    /// as is.
    /// </summary>
    public Task<int> SaveAsync(ChapterEditViewModel model) =>
        chapters.SaveAsync(
            new Chapter
            {
                ChapterID = model.ChapterID,
                BookID = model.BookID,
                ChapterNumber = model.ChapterNumber,
                ChapterTitle = model.ChapterTitle,
                Summary = model.Summary,
                RevisionStatusID = model.RevisionStatusID
            });

    public Task ArchiveAsync(int chapterId) => chapters.ArchiveAsync(chapterId);

    private async Task<IReadOnlyList<SelectListItem>> RevisionStatusOptionsAsync()
    {
        // Loads the whole lookup set and keeps only the revision statuses; the form's current
        // value is not marked selected here.
        var lookupData = await lookups.GetAllAsync();
        return ToSelectList(lookupData.RevisionStatuses, x => x.RevisionStatusID, x => x.StatusName);
    }
}
