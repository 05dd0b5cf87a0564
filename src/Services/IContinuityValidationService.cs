/*
 * Declares the service layer over continuity warnings: a filtered dashboard, validation for a
 * project, book, scene, asset or character or after a scene move, listing and counting warnings,
 * and dismissing, marking intentional or restoring one warning.
 */
using PlotLine.Models;
using PlotLine.ViewModels;

namespace PlotLine.Services;

public interface IContinuityValidationService
{
    /// <summary>
    /// A validation summary that has already been computed can be passed in; the parameter defaults
    /// to null.
    /// </summary>
    Task<WarningDashboardViewModel> GetDashboardAsync(int projectId, int? bookId, int? sceneId, int? warningTypeId, int? warningSeverityId, string? entityType, bool includeDismissed, bool includeIntentional, ContinuityValidationSummary? summary = null);

    Task<ContinuityValidationSummary> ValidateProjectAsync(int projectId);
    Task<ContinuityValidationSummary> ValidateBookAsync(int bookId);
    Task<ContinuityValidationSummary> ValidateSceneAsync(int sceneId);
    Task<ContinuityValidationSummary> ValidateAfterSceneMoveAsync(int projectId, int? bookId);
    Task<ContinuityValidationSummary> ValidateAssetAsync(int assetId);
    Task<ContinuityValidationSummary> ValidateCharacterAsync(int characterId);
    Task<IReadOnlyList<ContinuityWarning>> ListSceneWarningsAsync(int sceneId);
    Task<IReadOnlyList<SceneWarningCount>> GetSceneCountsAsync(int projectId, int? bookId);
    Task DismissAsync(int warningId);
    Task MarkIntentionalAsync(int warningId);
    Task RestoreAsync(int warningId);
}
