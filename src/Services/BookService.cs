/*
 * Loads and saves books for the pages that show and edit them. Each read looks the book up first
 * and only then its project, returning null when a required one is missing. The save and archive
 * calls pass straight through to the book repository.
 */
using PlotLine.Data;
using PlotLine.Models;
using PlotLine.ViewModels;

namespace PlotLine.Services;

/// <summary>
/// Books within a project, each with its chapters.
/// </summary>
public sealed class BookService(IBookRepository books, IProjectRepository projects, IChapterRepository chapters) : IBookService
{
    public async Task<BookDetailViewModel?> GetDetailAsync(int bookId)
    {
        var book = await books.GetAsync(bookId);
        var project = book is null ? null : await projects.GetAsync(book.ProjectID);
        // Chapters are loaded only once both the book and its project were found; otherwise the
        // ternary returns null before that await runs.
        return book is null || project is null
            ? null
            : new BookDetailViewModel { Project = project, Book = book, Chapters = await chapters.ListByBookAsync(bookId) };
    }

    public async Task<BookEditViewModel?> GetCreateAsync(int projectId)
    {
        var project = await projects.GetAsync(projectId);
        // Only ProjectID and the project are set; the other fields keep their defaults.
        return project is null ? null : new BookEditViewModel { ProjectID = projectId, Project = project };
    }

    public async Task<BookEditViewModel?> GetEditAsync(int bookId)
    {
        var book = await books.GetAsync(bookId);
        // The project is fetched for the form but not checked, so only a missing book gives null.
        return book is null
            ? null
            : new BookEditViewModel
            {
                BookID = book.BookID,
                ProjectID = book.ProjectID,
                BookTitle = book.BookTitle,
                BookNumber = book.BookNumber,
                Description = book.Description,
                Project = await projects.GetAsync(book.ProjectID)
            };
    }

    /// <summary>
    /// Copies the form's fields onto a new Book, BookID as posted, and returns the repository's
    /// integer result unchanged.
    /// </summary>
    public Task<int> SaveAsync(BookEditViewModel model) =>
        books.SaveAsync(
            new Book
            {
                BookID = model.BookID,
                ProjectID = model.ProjectID,
                BookTitle = model.BookTitle,
                BookNumber = model.BookNumber,
                Description = model.Description
            });

    public Task ArchiveAsync(int bookId) => books.ArchiveAsync(bookId);
}
