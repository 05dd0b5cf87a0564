/*
 * Declares async building of chapter detail, create and edit view models, each nullable, plus
 * saving and archiving. Creation starts from a book id.
 */
using PlotLine.ViewModels;

namespace PlotLine.Services;

public interface IChapterService
{
    Task<ChapterDetailViewModel?> GetDetailAsync(int chapterId);
    Task<ChapterEditViewModel?> GetCreateAsync(int bookId);
    Task<ChapterEditViewModel?> GetEditAsync(int chapterId);
    Task<int> SaveAsync(ChapterEditViewModel model);
    Task ArchiveAsync(int chapterId);
}
