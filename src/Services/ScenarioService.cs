/*
 * Coordinates alternative-ordering scenarios for a project: listing, creating, viewing and
 * rearranging timelines, comparing, and applying them. Most reads load the scenario, then its
 * project, and return null if either is missing before fetching the timeline or comparison. Writes
 * are forwarded to the scenario repository. Applying a scenario is followed by project-wide
 * continuity validation through the validation service.
 */
using Microsoft.AspNetCore.Mvc.Rendering;
using PlotLine.Data;
using PlotLine.Models;
using PlotLine.ViewModels;

namespace PlotLine.Services;

public sealed class ScenarioService(
    IProjectRepository projects,
    IBookRepository books,
    IScenarioRepository scenarios,
    IContinuityValidationService validation
) : IScenarioService
{
    /// <summary>
    /// Scenarios are only loaded when the project exists, because the await sits in the non-null
    /// branch.
    /// </summary>
    public async Task<ScenarioListViewModel?> ListAsync(int projectId)
    {
        var project = await projects.GetAsync(projectId);

        return project is null
            ? null
            : new ScenarioListViewModel
            {
                Project = project,
                Scenarios = await scenarios.ListAsync(projectId),
            };
    }

    public async Task<ScenarioCreateViewModel?> GetCreateAsync(int projectId, int? bookId)
    {
        var project = await projects.GetAsync(projectId);
        if (project is null)
        {
            return null;
        }

        // Book options read like "Book 2: Title", and the one matching bookId is preselected.
        // bookId is not checked against this project's books.
        var projectBooks = await books.ListByProjectAsync(projectId);
        return new ScenarioCreateViewModel
        {
            ProjectID = projectId,
            BookID = bookId,
            BookOptions = projectBooks
                .Select(x => new SelectListItem($"Book {x.BookNumber}: {x.BookTitle}", x.BookID.ToString(), x.BookID == bookId))
                .ToList(),
        };
    }

    /// <summary>
    /// Only the project, book, name and description are taken from the model.
    /// </summary>
    public Task<int> CreateAsync(ScenarioCreateViewModel model)
        => scenarios.CreateAsync(model.ProjectID, model.BookID, model.ScenarioName, model.Description);

    /// <summary>
    /// Three sequential reads run in order: scenario, project via the scenario's ProjectID, then
    /// the timeline. The timeline is skipped whenever an earlier read returns null.
    /// </summary>
    public async Task<ScenarioTimelineViewModel?> GetTimelineAsync(int scenarioId)
    {
        var scenario = await scenarios.GetAsync(scenarioId);

        if (scenario is null)
        {
            return null;
        }

        var project = await projects.GetAsync(scenario.ProjectID);

        if (project is null)
        {
            return null;
        }

        var timeline = await scenarios.GetTimelineAsync(scenarioId);

        return new ScenarioTimelineViewModel
        {
            Project = project,
            Scenario = scenario,
            Books = timeline.Books,
            Chapters = timeline.Chapters,
            Scenes = timeline.Scenes,
            Warnings = timeline.Warnings,
            ChapterOptions = timeline.Chapters.Select(x => new SelectListItem($"Ch {x.ChapterNumber:g}: {x.ChapterTitle}", x.ChapterID.ToString())).ToList(),
        };
    }

    /// <summary>
    /// position and the optional anchor or target ids are not validated here. Their meaning is left
    /// to the repository.
    /// </summary>
    public Task MoveSceneAsync(int scenarioId, int sceneId, int? anchorSceneId, int? targetChapterId, string position)
        => scenarios.MoveSceneAsync(scenarioId, sceneId, anchorSceneId, targetChapterId, position);

    public Task<int> ValidateAsync(int scenarioId) => scenarios.ValidateAsync(scenarioId);

    public async Task<ScenarioCompareViewModel?> CompareAsync(int scenarioId)
    {
        // Compare uses the same scenario-then-project null checks as GetTimelineAsync.
        var scenario = await scenarios.GetAsync(scenarioId);
        if (scenario is null)
        {
            return null;
        }

        var project = await projects.GetAsync(scenario.ProjectID);
        if (project is null)
        {
            return null;
        }

        var comparison = await scenarios.CompareAsync(scenarioId);
        return new ScenarioCompareViewModel
        {
            Project = project,
            Scenario = scenario,
            MovedScenes = comparison.Rows,
            ScenarioWarnings = comparison.Warnings,
        };
    }

    public async Task ApplyAsync(int scenarioId)
    {
        // The scenario is read before applying so its ProjectID is available afterwards. The apply
        // itself runs even when this read returns null.
        var scenario = await scenarios.GetAsync(scenarioId);
        await scenarios.ApplyAsync(scenarioId);

        if (scenario is not null)
        {
            // Validation only runs when the scenario was found, and it covers the whole project
            // rather than only the moved scenes.
            await validation.ValidateProjectAsync(scenario.ProjectID);
        }
    }

    /// <summary>
    /// Archiving is forwarded without loading the scenario or triggering validation.
    /// </summary>
    public Task ArchiveAsync(int scenarioId) => scenarios.ArchiveAsync(scenarioId);
}
