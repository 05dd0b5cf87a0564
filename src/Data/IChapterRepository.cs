using System.Collections.Generic;
using System.Threading.Tasks;
using PlotLine.Models;

namespace PlotLine.Data;

/// <summary>
/// Chapters are listed per book, not per project, and a fetch by id may yield null.
/// </summary>
public interface IChapterRepository
{
    Task<IReadOnlyList<Chapter>> ListByBookAsync(int bookId);
    Task<Chapter?> GetAsync(int chapterId);
    Task<int> SaveAsync(Chapter chapter);
    Task ArchiveAsync(int chapterId);
}
