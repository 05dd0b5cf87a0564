using Microsoft.AspNetCore.Mvc.Rendering;
using PlotLine.Data;
using PlotLine.Models;
using PlotLine.ViewModels;

namespace PlotLine.Services;

/// <summary>
/// The scene editor and scene moves.
/// </summary>
public sealed class SceneService(
    ISceneRepository scenes,
    IChapterRepository chapters,
    IBookRepository books,
    IProjectRepository projects,
    ILookupRepository lookups,
    ISceneMetricTypeRepository metricTypes,
    IPlotRepository plots,
    IAssetRepository assets,
    ICharacterRepository characters,
    ILocationRepository locations,
    IWarningRepository warnings,
    ISceneDependencyRepository dependencies,
    IWriterWorkspaceRepository writerWorkspace,
    IContinuityValidationService continuity) : ISceneService
{
    public async Task<SceneEditViewModel?> GetCreateAsync(int chapterId)
    {
        var model = new SceneEditViewModel { ChapterID = chapterId };
        if (!await LoadFormAsync(model))
        {
            return null;
        }

        // A new scene takes the next whole number after the chapter's scenes, and each metric
        // starts at its default.
        var chapterScenes = await scenes.ListByChapterAsync(chapterId);
        model.SceneNumber = chapterScenes.Count == 0 ? 1 : Math.Floor(chapterScenes.Max(x => x.SceneNumber)) + 1;
        model.Metrics = (await ActiveMetricTypesAsync(model.Project.ProjectID)).Select(x => ToMetricInput(x, x.DefaultValue, null)).ToList();
        return model;
    }

    /// <summary>
    /// Fills the scene form, its dependencies, warnings and move form. The thread, asset,
    /// character and writer sections keep their empty defaults.
    /// </summary>
    public async Task<SceneEditViewModel?> GetEditAsync(int sceneId)
    {
        var scene = await scenes.GetAsync(sceneId);
        if (scene is null)
        {
            return null;
        }

        var model = new SceneEditViewModel
        {
            SceneID = scene.SceneID,
            ChapterID = scene.ChapterID,
            SceneNumber = scene.SceneNumber,
            SceneTitle = scene.SceneTitle,
            Summary = scene.Summary,
            TimeModeID = scene.TimeModeID,
            StartDateTime = scene.StartDateTime,
            EndDateTime = scene.EndDateTime,
            DurationAmount = scene.DurationAmount,
            DurationUnitID = scene.DurationUnitID,
            RelativeTimeText = scene.RelativeTimeText,
            TimeConfidenceID = scene.TimeConfidenceID,
            ScenePurposeNotes = scene.ScenePurposeNotes,
            SceneOutcomeNotes = scene.SceneOutcomeNotes,
            RevisionStatusID = scene.RevisionStatusID,
            PrimaryLocationID = scene.PrimaryLocationID,
            SelectedPurposeTypeIds = scene.SelectedPurposeTypeIds
        };
        if (!await LoadFormAsync(model))
        {
            return null;
        }

        var projectId = model.Project.ProjectID;
        model.Metrics = (await ActiveMetricTypesAsync(projectId))
            .Select(x => scene.Metrics.FirstOrDefault(v => v.MetricTypeID == x.MetricTypeID) is { } value
                ? ToMetricInput(x, value.Value, value.Notes)
                : ToMetricInput(x, null, null))
            .ToList();

        var sceneDependencies = await dependencies.ListBySceneAsync(sceneId);
        model.DependenciesThisSceneNeeds = sceneDependencies.Where(x => x.TargetSceneID == sceneId).ToList();
        model.DependenciesNeedingThisScene = sceneDependencies.Where(x => x.SourceSceneID == sceneId).ToList();
        model.NewDependency = new SceneDependencyCreateViewModel { ProjectID = projectId, CurrentSceneID = sceneId };
        model.SceneDependencyTypeOptions = ChapterService.ToSelectList((await dependencies.GetLookupsAsync()).DependencyTypes, x => x.SceneDependencyTypeID, x => x.TypeName);

        // The chapters are the move targets, the scene's own chapter selected; the other scenes of
        // the project, in story order, are the dependency choices.
        var chapterOptions = await scenes.ListChapterOptionsAsync(projectId);
        model.ChapterOptions = chapterOptions.Select(x => new SelectListItem(x.ChapterLabel, x.ChapterID.ToString(), x.ChapterID == scene.ChapterID)).ToList();
        model.SceneOptions = (await plots.ListSceneOptionsAsync(projectId))
            .Where(x => x.SceneID != sceneId)
            .Select(x => new SelectListItem($"{x.BookTitle} / Ch {x.ChapterNumber} / Scene {x.SceneNumber}: {x.SceneTitle}", x.SceneID.ToString()))
            .ToList();
        model.MoveRequest = new SceneMoveRequestViewModel { SceneID = sceneId, TargetChapterID = scene.ChapterID };
        model.Warnings = await continuity.ListSceneWarningsAsync(sceneId);
        return model;
    }

    public async Task<int> SaveAsync(SceneEditViewModel model)
    {
        var sceneId = await scenes.SaveAsync(new Scene
        {
            SceneID = model.SceneID,
            ChapterID = model.ChapterID,
            SceneNumber = model.SceneNumber,
            SceneTitle = model.SceneTitle,
            Summary = model.Summary,
            TimeModeID = model.TimeModeID,
            StartDateTime = model.StartDateTime,
            EndDateTime = model.EndDateTime,
            DurationAmount = model.DurationAmount,
            DurationUnitID = model.DurationUnitID,
            RelativeTimeText = model.RelativeTimeText,
            TimeConfidenceID = model.TimeConfidenceID,
            ScenePurposeNotes = model.ScenePurposeNotes,
            SceneOutcomeNotes = model.SceneOutcomeNotes,
            RevisionStatusID = model.RevisionStatusID,
            PrimaryLocationID = model.PrimaryLocationID
        });
        await scenes.SavePurposesAsync(sceneId, model.SelectedPurposeTypeIds);
        await scenes.SaveMetricValuesAsync(sceneId, model.Metrics.Select(x => new SceneMetricValue { MetricTypeID = x.MetricTypeID, Value = x.Value, Notes = x.Notes }));
        return sceneId;
    }

    public Task ArchiveAsync(int sceneId) => scenes.ArchiveAsync(sceneId);

    public Task MoveAsync(int sceneId, string direction) => scenes.MoveAsync(sceneId, direction);

    public Task MoveRelativeAsync(int sceneId, int anchorSceneId, string position) => scenes.MoveRelativeAsync(sceneId, anchorSceneId, position);

    public async Task<SceneMovePreviewViewModel?> GetMovePreviewAsync(SceneMoveRequestViewModel request)
    {
        var preview = await scenes.GetMovePreviewAsync(request.SceneID, request.TargetChapterID, request.Position);
        return preview is null
            ? null
            : new SceneMovePreviewViewModel { Preview = preview, Request = request, CurrentWarnings = await continuity.ListSceneWarningsAsync(request.SceneID) };
    }

    /// <summary>
    /// The preview names the project and the books the move touches: a move within one book
    /// revalidates that book, a move across books the whole project. Nothing is moved when there
    /// is no preview.
    /// </summary>
    public async Task<ContinuityValidationSummary> MoveToChapterAsync(SceneMoveRequestViewModel request)
    {
        var preview = await scenes.GetMovePreviewAsync(request.SceneID, request.TargetChapterID, request.Position);
        if (preview is null)
        {
            return new ContinuityValidationSummary();
        }

        await scenes.MoveToChapterAsync(request.SceneID, request.TargetChapterID, request.Position, request.RenumberScenes);
        return await continuity.ValidateAfterSceneMoveAsync(preview.ProjectID, preview.IsCrossBook ? null : preview.TargetBookID);
    }

    public Task RenumberChapterAsync(int chapterId) => scenes.RenumberChapterAsync(chapterId);

    /// <summary>
    /// The scene that is needed is the source of the dependency and must come first; by default
    /// the current scene needs the related one.
    /// </summary>
    public Task<int> AddDependencyAsync(SceneDependencyCreateViewModel model)
    {
        var currentNeedsRelated = model.Direction == "CurrentDependsOnRelated";
        return dependencies.SaveAsync(new SceneDependency
        {
            SceneDependencyID = model.SceneDependencyID,
            ProjectID = model.ProjectID,
            SourceSceneID = currentNeedsRelated ? model.RelatedSceneID : model.CurrentSceneID,
            TargetSceneID = currentNeedsRelated ? model.CurrentSceneID : model.RelatedSceneID,
            SceneDependencyTypeID = model.SceneDependencyTypeID,
            Description = model.Description,
            IsHardDependency = model.IsHardDependency
        });
    }

    public Task DeleteDependencyAsync(int sceneDependencyId) => dependencies.ArchiveAsync(sceneDependencyId);

    /// <summary>
    /// The project's active metric types, in their order: one input each on the scene form.
    /// </summary>
    private async Task<IEnumerable<SceneMetricType>> ActiveMetricTypesAsync(int projectId) =>
        (await metricTypes.ListForManagementAsync(projectId)).Where(x => x.IsActive);

    /// <summary>
    /// Loads the chapter, book and project of the model's chapter and the scene form's option
    /// lists; false when the chapter or its book or project is not found.
    /// </summary>
    private async Task<bool> LoadFormAsync(SceneEditViewModel model)
    {
        var chapter = await chapters.GetAsync(model.ChapterID);
        var book = chapter is null ? null : await books.GetAsync(chapter.BookID);
        var project = book is null ? null : await projects.GetAsync(book.ProjectID);
        if (chapter is null || book is null || project is null)
        {
            return false;
        }

        var lookupData = await lookups.GetAllAsync();
        model.Chapter = chapter;
        model.Book = book;
        model.Project = project;
        model.RevisionStatuses = ChapterService.ToSelectList(lookupData.RevisionStatuses, x => x.RevisionStatusID, x => x.StatusName);
        model.TimeModes = ChapterService.ToSelectList(lookupData.TimeModes, x => x.TimeModeID, x => x.TimeModeName);
        model.DurationUnits = ChapterService.ToSelectList(lookupData.DurationUnits, x => x.DurationUnitID, x => x.UnitName);
        model.TimeConfidences = ChapterService.ToSelectList(lookupData.TimeConfidences, x => x.TimeConfidenceID, x => x.TimeConfidenceName);
        model.ScenePurposeTypes = lookupData.ScenePurposeTypes;
        // Each location is indented two spaces per level of the tree.
        model.LocationOptions = (await locations.ListByProjectAsync(project.ProjectID))
            .Select(x => new SelectListItem(new string(' ', x.Depth * 2) + x.LocationName, x.LocationID.ToString())).ToList();
        return true;
    }

    private static SceneMetricInputViewModel ToMetricInput(SceneMetricType metric, int? value, string? notes) =>
        new()
        {
            MetricTypeID = metric.MetricTypeID,
            MetricName = metric.MetricName,
            Description = metric.Description,
            MinValue = metric.MinValue,
            MaxValue = metric.MaxValue,
            Value = value,
            Notes = notes
        };
}
