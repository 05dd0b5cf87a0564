/*
 * Declares async building of book detail and edit view models, saving an edit model, and archiving
 * a book.
 */
using PlotLine.ViewModels;

namespace PlotLine.Services;

public interface IBookService
{
    Task<BookDetailViewModel?> GetDetailAsync(int bookId);
    Task<BookEditViewModel?> GetCreateAsync(int projectId);
    Task<BookEditViewModel?> GetEditAsync(int bookId);
    Task<int> SaveAsync(BookEditViewModel model);
    Task ArchiveAsync(int bookId);
}
