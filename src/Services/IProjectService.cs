/*
 * Declares async project operations: listing, detail, create and edit view models, saving and
 * archiving.
 */
using PlotLine.Models;
using PlotLine.ViewModels;

namespace PlotLine.Services;

public interface IProjectService
{
    Task<IReadOnlyList<Project>> ListAsync();
    Task<ProjectDetailViewModel?> GetDetailAsync(int projectId);
    Task<ProjectEditViewModel> GetCreateAsync();
    Task<ProjectEditViewModel?> GetEditAsync(int projectId);
    /// <summary>
    /// It returns no value and works on the edit model passed in.
    /// </summary>
    Task PopulateGenrePresetOptionsAsync(ProjectEditViewModel model);
    Task<int> SaveAsync(ProjectEditViewModel model);
    Task ArchiveAsync(int projectId);
}
