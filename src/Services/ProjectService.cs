/*
 * Connects project pages to the project and book repositories: list and archive pass straight
 * through, reads are shaped into detail and edit view models, and saves rebuild a Project from the
 * edit model.
 */
using Microsoft.AspNetCore.Mvc.Rendering;
using PlotLine.Data;
using PlotLine.Models;
using PlotLine.ViewModels;

namespace PlotLine.Services;

/// <summary>
/// Project management business logic.
/// </summary>
public sealed class ProjectService(IProjectRepository projects, IBookRepository books) : IProjectService
{
    public Task<IReadOnlyList<Project>> ListAsync() => projects.ListAsync();

    public async Task<ProjectDetailViewModel?> GetDetailAsync(int projectId)
    {
        var project = await projects.GetAsync(projectId);
        // Books are listed only after the project is found, so an unknown id returns null with no
        // book query.
        return project is null ? null : new ProjectDetailViewModel { Project = project, Books = await books.ListByProjectAsync(projectId) };
    }
    public async Task<ProjectEditViewModel> GetCreateAsync()
    {
        var model = new ProjectEditViewModel();
        await this.PopulateGenrePresetOptionsAsync(model);

        return model;
    }

    public async Task<ProjectEditViewModel?> GetEditAsync(int projectId)
    {
        var project = await projects.GetAsync(projectId);

        // The edit model gets no preset key or preset options here;
        // PopulateGenrePresetOptionsAsync fills the options separately.
        return project is null
            ? null
            : new ProjectEditViewModel
            {
                ProjectID = project.ProjectID,
                ProjectName = project.ProjectName,
                Description = project.Description
            };
    }

    public async Task PopulateGenrePresetOptionsAsync(ProjectEditViewModel model)
    {
        IReadOnlyList<GenreMetricPreset> presets = await projects.ListGenreMetricPresetsAsync();

        // Keys match ignoring case, so a model key "abc" selects a preset keyed "ABC"; a null
        // model key selects no preset that has a non-null key.
        model.GenreMetricPresetOptions = presets.Select(x =>
            new SelectListItem(
                x.PresetName,
                x.PresetKey,
                string.Equals(x.PresetKey, model.GenreMetricPresetKey, StringComparison.OrdinalIgnoreCase)))
            .ToList();
    }
    /// <summary>
    /// A ProjectID of 0 marks a new project; for any other id the preset key is replaced by null,
    /// so it reaches the repository only on create.
    /// </summary>
    public Task<int> SaveAsync(ProjectEditViewModel model) =>
        projects.SaveAsync(
            new Project
            {
                ProjectID = model.ProjectID,
                ProjectName = model.ProjectName,
                Description = model.Description
            },
            model.ProjectID == 0 ? model.GenreMetricPresetKey : null);
    public Task ArchiveAsync(int projectId) => projects.ArchiveAsync(projectId);
}
