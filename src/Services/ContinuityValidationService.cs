/*
 * Serves the continuity-warnings dashboard and runs continuity validation for a project, book or
 * scene. Each validation first calls the warning repository's validator for that scope and keeps
 * its summary. It then runs the dynamics continuity checks and, except at scene scope, finalises
 * scene dependency warnings. Asset and character validation look up the owning project and
 * revalidate the whole project. The summary a caller gets back can be passed into the dashboard to
 * show the last run.
 */
using PlotLine.Data;
using PlotLine.Models;
using PlotLine.ViewModels;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace PlotLine.Services;

public sealed class ContinuityValidationService(IProjectRepository projects, IBookRepository books, IChapterRepository chapters, ISceneRepository scenes, IAssetRepository assets, ICharacterRepository characters, IWarningRepository warnings, IDynamicsRepository dynamics) : IContinuityValidationService
{
    /// <summary>
    /// Returns null when the project does not exist. The optional summary is shown as the last
    /// validation result and is not recomputed here.
    /// </summary>
    public async Task<WarningDashboardViewModel?> GetDashboardAsync(int projectId, int? bookId, int? sceneId, int? warningTypeId, int? warningSeverityId, string? entityType, bool includeDismissed, bool includeIntentional, ContinuityValidationSummary? summary = null)
    {
        var project = await projects.GetAsync(projectId);
        if (project == null) return null;
        var lookupData = await warnings.GetLookupsAsync();
        // The option lists and counts below are built from these filtered rows. As a result, they
        // reflect the current filters, including whether dismissed and intentional warnings are
        // included.
        var rows = await warnings.ListAsync(projectId, bookId, sceneId, warningTypeId, warningSeverityId, entityType, includeDismissed, includeIntentional);
        return new WarningDashboardViewModel
        {
            Project = project,
            BookID = bookId,
            SceneID = sceneId,
            WarningTypeID = warningTypeId,
            WarningSeverityID = warningSeverityId,
            EntityType = entityType,
            IncludeDismissed = includeDismissed,
            IncludeIntentional = includeIntentional,
            Warnings = rows,
            BookOptions = (await books.ListByProjectAsync(projectId)).Select(x => new SelectListItem($"Book {x.BookNumber}: {x.BookTitle}", x.BookID.ToString(), x.BookID == bookId)).ToList(),
            WarningTypeOptions = ChapterService.ToSelectList(lookupData.WarningTypes, x => x.WarningTypeID, x => x.TypeName),
            SeverityOptions = ChapterService.ToSelectList(lookupData.Severities, x => x.WarningSeverityID, x => x.SeverityName),
            EntityTypeOptions = rows.Select(x => x.EntityType).Distinct().OrderBy(x => x).Select(x => new SelectListItem(x, x, x == entityType)).ToList(),
            CountsBySeverity = rows.GroupBy(x => x.SeverityName).ToDictionary(x => x.Key, x => x.Count()),
            CountsByType = rows.GroupBy(x => x.WarningTypeName).OrderByDescending(x => x.Count()).ToDictionary(x => x.Key, x => x.Count()),
            LastValidationSummary = summary
        };
    }

    /// <summary>
    /// The returned summary comes only from the warning repository step; the dynamics checks and
    /// dependency finalisation that follow add nothing to it.
    /// </summary>
    public async Task<ContinuityValidationSummary> ValidateProjectAsync(int projectId)
    {
        var summary = await warnings.ValidateProjectAsync(projectId);
        await dynamics.RunContinuityChecksAsync(projectId, null, null);
        await warnings.FinaliseSceneDependencyWarningsAsync(projectId, null);
        return summary;
    }

    /// <summary>
    /// The book is looked up after validation. If it is missing, the dynamics checks and
    /// finalisation are skipped but the summary is still returned.
    /// </summary>
    public async Task<ContinuityValidationSummary> ValidateBookAsync(int bookId)
    {
        var summary = await warnings.ValidateBookAsync(bookId);
        var book = await books.GetAsync(bookId);
        if (book != null)
        {
            await dynamics.RunContinuityChecksAsync(book.ProjectID, bookId, null);
            await warnings.FinaliseSceneDependencyWarningsAsync(book.ProjectID, bookId);
        }
        return summary;
    }

    /// <summary>
    /// To find the project, the method walks from scene to chapter to book. If any link is missing,
    /// the dynamics checks are skipped. No dependency finalisation runs at this scope.
    /// </summary>
    public async Task<ContinuityValidationSummary> ValidateSceneAsync(int sceneId)
    {
        var summary = await warnings.ValidateSceneAsync(sceneId);
        var scene = await scenes.GetAsync(sceneId);
        if (scene != null)
        {
            var chapter = await chapters.GetAsync(scene.ChapterID);
            if (chapter != null)
            {
                var book = await books.GetAsync(chapter.BookID);
                if (book != null) await dynamics.RunContinuityChecksAsync(book.ProjectID, book.BookID, sceneId);
            }
        }
        return summary;
    }

    /// <summary>
    /// A book ID limits the revalidation to that book; a null book ID revalidates the whole
    /// project.
    /// </summary>
    public async Task<ContinuityValidationSummary> ValidateAfterSceneMoveAsync(int projectId, int? bookId)
    {
        var summary = bookId.HasValue ? await warnings.ValidateBookAsync(bookId.Value) : await warnings.ValidateProjectAsync(projectId);
        await dynamics.RunContinuityChecksAsync(projectId, bookId, null);
        await warnings.FinaliseSceneDependencyWarningsAsync(projectId, bookId);
        return summary;
    }

    /// <summary>
    /// An unknown asset yields an empty summary and runs no validation.
    /// </summary>
    public async Task<ContinuityValidationSummary> ValidateAssetAsync(int assetId)
    {
        var asset = await assets.GetAssetAsync(assetId);
        return asset == null ? new ContinuityValidationSummary() : await ValidateProjectAsync(asset.ProjectID);
    }

    public async Task<ContinuityValidationSummary> ValidateCharacterAsync(int characterId)
    {
        var character = await characters.GetCharacterAsync(characterId);
        return character == null ? new ContinuityValidationSummary() : await ValidateProjectAsync(character.ProjectID);
    }

    /// <summary>
    /// The remaining members pass calls straight to the warning repository without checks.
    /// </summary>
    public Task<IReadOnlyList<ContinuityWarning>> ListSceneWarningsAsync(int sceneId) => warnings.ListBySceneAsync(sceneId);
    public Task<IReadOnlyList<SceneWarningCount>> GetSceneCountsAsync(int projectId, int? bookId) => warnings.GetSceneCountsAsync(projectId, bookId);
    public Task DismissAsync(int warningId) => warnings.DismissAsync(warningId);
    public Task MarkIntentionalAsync(int warningId) => warnings.MarkIntentionalAsync(warningId);
    public Task RestoreAsync(int warningId) => warnings.RestoreAsync(warningId);
}
