/*
 * Declares book storage within a project: list, fetch by id (which may yield null), save returning
 * an int, and archive.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using PlotLine.Models;

namespace PlotLine.Data;

public interface IBookRepository
{
    Task<IReadOnlyList<Book>> ListByProjectAsync(int projectId);
    Task<Book?> GetAsync(int bookId);
    Task<int> SaveAsync(Book book);
    Task ArchiveAsync(int bookId);
}
