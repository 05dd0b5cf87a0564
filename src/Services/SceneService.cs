/*
 * Builds the scene form for new and existing scenes, saves a scene with its purposes and metric
 * values, and runs moves, renumbering and dependencies through the scene and dependency
 * repositories. Every form read starts with LoadFormAsync, which resolves chapter, book and
 * project and fills the shared option lists. The edit path then adds metrics, dependencies, move
 * choices, continuity warnings and the story, character and writing sections to the same model,
 * each reading model.Project and model.SceneID set earlier. Moves are previewed first, and a
 * completed move asks the continuity service to revalidate.
 */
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
    ISceneDependencyRepository dependencies,
    IWriterWorkspaceRepository writerWorkspace,
    IContinuityValidationService continuity) : ISceneService
{
    /// <summary>
    /// A new scene form has only its chapter set before loading; a missing chapter, book or project
    /// gives null.
    /// </summary>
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
        // Example: scenes numbered 1, 2 and 2.5 give a maximum of 2.5, floored to 2, so the new
        // scene is 3; an empty chapter starts at 1.
        model.SceneNumber = chapterScenes.Count == 0 ? 1 : Math.Floor(chapterScenes.Max(x => x.SceneNumber)) + 1;
        // Inactive metric types get no input; each active one starts at its DefaultValue with no
        // notes.
        model.Metrics = (await ActiveMetricTypesAsync(model.Project.ProjectID)).Select(x => ToMetricInput(x, x.DefaultValue, null)).ToList();
        return model;
    }

    /// <summary>
    /// Fills the scene form, its dependencies, warnings and move form, and the sections for what
    /// happens in the scene (threads, assets, places, characters) and for the writing of it.
    /// </summary>
    public async Task<SceneEditViewModel?> GetEditAsync(int sceneId)
    {
        // Null when the scene does not exist, and also, through LoadFormAsync below, when its
        // chapter, book or project is missing.
        var scene = await scenes.GetAsync(sceneId);
        if (scene is null)
        {
            return null;
        }

        // The stored fields are copied first, because LoadFormAsync reads ChapterID from the
        // model.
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
        // One input per active metric type, holding the scene's stored value and notes when it has
        // them and null otherwise; values stored for inactive types are not offered.
        model.Metrics = (await ActiveMetricTypesAsync(projectId))
            .Select(x => scene.Metrics.FirstOrDefault(v => v.MetricTypeID == x.MetricTypeID) is { } value
                ? ToMetricInput(x, value.Value, value.Notes)
                : ToMetricInput(x, null, null))
            .ToList();

        var sceneDependencies = await dependencies.ListBySceneAsync(sceneId);
        // When this scene is the target it needs the source scene; when it is the source, other
        // scenes need it.
        model.DependenciesThisSceneNeeds = sceneDependencies.Where(x => x.TargetSceneID == sceneId).ToList();
        model.DependenciesNeedingThisScene = sceneDependencies.Where(x => x.SourceSceneID == sceneId).ToList();
        // The add-dependency form starts with this scene and its project filled in.
        model.NewDependency = new SceneDependencyCreateViewModel { ProjectID = projectId, CurrentSceneID = sceneId };
        model.SceneDependencyTypeOptions = ChapterService.ToSelectList((await dependencies.GetLookupsAsync()).DependencyTypes, x => x.SceneDependencyTypeID, x => x.TypeName);

        // The chapters are the move targets, the scene's own chapter selected; the other scenes of
        // the project, in story order, are the dependency choices.
        var chapterOptions = await scenes.ListChapterOptionsAsync(projectId);
        // Only the scene's own chapter is marked selected, so the move form opens on the current
        // chapter.
        model.ChapterOptions = chapterOptions.Select(x => new SelectListItem(x.ChapterLabel, x.ChapterID.ToString(), x.ChapterID == scene.ChapterID)).ToList();
        // The scene itself is left out so it cannot be chosen as its own dependency; labels read
        // like 'Book / Ch 3 / Scene 2: Title'.
        model.SceneOptions = (await plots.ListSceneOptionsAsync(projectId))
            .Where(x => x.SceneID != sceneId)
            .Select(x => new SelectListItem($"{x.BookTitle} / Ch {x.ChapterNumber} / Scene {x.SceneNumber}: {x.SceneTitle}", x.SceneID.ToString()))
            .ToList();
        // The move request starts in the current chapter, matching the selected chapter option.
        model.MoveRequest = new SceneMoveRequestViewModel { SceneID = sceneId, TargetChapterID = scene.ChapterID };
        // Warnings come from the continuity service for the scene as it stands now.
        model.Warnings = await continuity.ListSceneWarningsAsync(sceneId);
        // These three loaders rely on model.Project and model.SceneID, so they run only after
        // LoadFormAsync has succeeded.
        await LoadStoryAsync(model, scene);
        await LoadCharactersAsync(model);
        await LoadWritingAsync(model);
        return model;
    }

    public async Task<int> SaveAsync(SceneEditViewModel model)
    {
        // The repository's result is used as the scene ID for the purposes and metrics below, so a
        // new scene's purposes and metrics are stored under the scene just saved.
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
        // Purposes and metric values are saved after the scene, and only then is the ID returned;
        // each posted metric input becomes one value with its notes.
        await scenes.SavePurposesAsync(sceneId, model.SelectedPurposeTypeIds);
        await scenes.SaveMetricValuesAsync(sceneId, model.Metrics.Select(x => new SceneMetricValue { MetricTypeID = x.MetricTypeID, Value = x.Value, Notes = x.Notes }));
        return sceneId;
    }

    /// <summary>
    /// Archiving and the single-step moves pass straight to the scene repository.
    /// </summary>
    public Task ArchiveAsync(int sceneId) => scenes.ArchiveAsync(sceneId);

    public Task MoveAsync(int sceneId, string direction) => scenes.MoveAsync(sceneId, direction);

    public Task MoveRelativeAsync(int sceneId, int anchorSceneId, string position) => scenes.MoveRelativeAsync(sceneId, anchorSceneId, position);

    public async Task<SceneMovePreviewViewModel?> GetMovePreviewAsync(SceneMoveRequestViewModel request)
    {
        // Null when the repository has no preview for this request; otherwise the preview is
        // paired with the scene's current warnings.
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
        // The same preview as GetMovePreviewAsync, computed again here instead of taken from the
        // posted form.
        var preview = await scenes.GetMovePreviewAsync(request.SceneID, request.TargetChapterID, request.Position);
        if (preview is null)
        {
            return new ContinuityValidationSummary();
        }

        await scenes.MoveToChapterAsync(request.SceneID, request.TargetChapterID, request.Position, request.RenumberScenes);
        return await continuity.ValidateAfterSceneMoveAsync(preview.ProjectID, preview.IsCrossBook ? null : preview.TargetBookID);
    }

    /// <summary>
    /// Renumbering is left entirely to the scene repository.
    /// </summary>
    public Task RenumberChapterAsync(int chapterId) => scenes.RenumberChapterAsync(chapterId);

    /// <summary>
    /// The scene that is needed is the source of the dependency and must come first; by default
    /// the current scene needs the related one.
    /// </summary>
    public Task<int> AddDependencyAsync(SceneDependencyCreateViewModel model)
    {
        // Example: with Direction 'CurrentDependsOnRelated', scene 7 on the page and related scene
        // 4, the source is 4 and the target 7; any other Direction makes 7 the source and 4 the
        // target, so scene 4 needs scene 7.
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

    /// <summary>
    /// Deletion goes through the repository's ArchiveAsync.
    /// </summary>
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
        // Each lookup runs only when the previous one found something; the first missing link
        // stops the chain.
        var chapter = await chapters.GetAsync(model.ChapterID);
        var book = chapter is null ? null : await books.GetAsync(chapter.BookID);
        var project = book is null ? null : await projects.GetAsync(book.ProjectID);
        if (chapter is null || book is null || project is null)
        {
            return false;
        }

        // The shared lookups are loaded once and feed four dropdowns, and the purpose types are
        // passed on as rows.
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
        // Example for the location labels: depth 2 gives four leading spaces, depth 0 none.
        return true;
    }

    /// <summary>
    /// The scene's thread events, asset events, custody changes and asset placements, with the
    /// options of their forms and the messages about the assets' dependencies and places.
    /// </summary>
    private async Task LoadStoryAsync(SceneEditViewModel model, Scene scene)
    {
        // Thread and asset option lists cover the whole project, while the events and custody
        // changes are this scene's.
        var projectId = model.Project.ProjectID;
        var plotLookups = await plots.GetLookupsAsync();
        model.ThreadEvents = await plots.ListThreadEventsBySceneAsync(scene.SceneID);
        model.PlotLineOptions = ChapterService.ToSelectList(await plots.ListPlotLinesAsync(projectId), x => x.PlotLineID, x => x.PlotLineName);
        model.PlotThreadOptions = ChapterService.ToSelectList(await plots.ListPlotThreadsByProjectAsync(projectId), x => x.PlotThreadID, x => x.ThreadTitle);
        model.ThreadTypeOptions = ChapterService.ToSelectList(plotLookups.ThreadTypes, x => x.ThreadTypeID, x => x.TypeName);
        model.ThreadEventTypeOptions = ChapterService.ToSelectList(plotLookups.ThreadEventTypes, x => x.ThreadEventTypeID, x => x.TypeName);

        // The asset lookups feed the five asset dropdowns below.
        var assetLookups = await assets.GetLookupsAsync();
        model.AssetEvents = await assets.ListEventsBySceneAsync(scene.SceneID);
        model.AssetCustodyEvents = await assets.ListCustodyBySceneAsync(scene.SceneID);
        model.AssetOptions = ChapterService.ToSelectList(await assets.ListAssetsAsync(projectId), x => x.StoryAssetID, x => x.AssetName);
        model.AssetKindOptions = ChapterService.ToSelectList(assetLookups.AssetKinds, x => x.AssetKindID, x => x.KindName);
        model.AssetStateOptions = ChapterService.ToSelectList(assetLookups.AssetStates, x => x.AssetStateID, x => x.StateName);
        model.AssetEventTypeOptions = ChapterService.ToSelectList(assetLookups.AssetEventTypes, x => x.AssetEventTypeID, x => x.TypeName);
        model.AssetCustodyEventTypeOptions = ChapterService.ToSelectList(assetLookups.AssetCustodyEventTypes, x => x.AssetCustodyEventTypeID, x => x.TypeName);
        model.CustodyRoleOptions = ChapterService.ToSelectList(assetLookups.CustodyRoles, x => x.CustodyRoleID, x => x.RoleName);
        var messages = new List<string>();
        // Each asset event is checked against its target state in this scene, with one repository
        // call per event.
        foreach (var assetEvent in model.AssetEvents)
        {
            messages.AddRange((await assets.CheckDependencyIssuesAsync(assetEvent.StoryAssetID, scene.SceneID, assetEvent.ToStateID)).Select(x => x.Message));
        }

        // A message produced by several events is shown once, in the order it was first seen.
        model.AssetDependencyMessages = messages.Distinct().ToList();

        // Placements are read before the messages, which are built from them.
        model.SceneAssetLocations = await locations.ListSceneAssetLocationsAsync(scene.SceneID);
        // The messages compare each placement with the scene's stored primary location.
        model.LocationConsistencyMessages = await LocationMessagesAsync(model.SceneAssetLocations, projectId, scene.PrimaryLocationID);
    }

    /// <summary>
    /// A placement disagrees with the scene when its location is not the scene's primary location,
    /// not inside it and not related to it; a scene without a primary location has no such
    /// messages.
    /// </summary>
    private async Task<IReadOnlyList<string>> LocationMessagesAsync(IReadOnlyList<SceneAssetLocation> placements, int projectId, int? primaryLocationId)
    {
        // Returns early without querying locations when there is no primary location or nothing is
        // placed.
        if (primaryLocationId is not int primaryId || placements.Count == 0)
        {
            return Array.Empty<string>();
        }

        var projectLocations = (await locations.ListByProjectAsync(projectId)).ToDictionary(x => x.LocationID);
        // Both ends of every relationship of the primary location count as related.
        var related = (await locations.ListRelationshipsByLocationAsync(primaryId)).SelectMany(x => new[] { x.FromLocationID, x.ToLocationID }).ToHashSet();
        // Walks up the parent chain: a shelf whose parent is a room whose parent is the primary
        // location is inside it; a location missing from the project list, or a null parent, ends
        // the walk as not inside.
        bool IsInside(int? locationId) => locationId is int id && (id == primaryId || (projectLocations.TryGetValue(id, out var location) && IsInside(location.ParentLocationID)));
        // The fallback name is used when the primary location is not among the project's
        // locations.
        var primaryName = projectLocations.TryGetValue(primaryId, out var primary) ? primary.LocationName : "the scene's location";
        return placements.Where(x => !IsInside(x.LocationID) && !related.Contains(x.LocationID))
            .Select(x => $"{x.AssetName} is placed at {x.LocationName}, which is not {primaryName}, inside it or related to it.")
            .ToList();
    }

    /// <summary>
    /// The scene's characters, the attribute changes recorded for them here, what they learn and
    /// how their relationships change, with the options of those forms.
    /// </summary>
    private async Task LoadCharactersAsync(SceneEditViewModel model)
    {
        var projectId = model.Project.ProjectID;
        var lookups = await characters.GetLookupsAsync();
        // Loaded first, because the attribute changes below are gathered per listed character.
        model.SceneCharacters = await characters.ListSceneCharactersAsync(model.SceneID);
        var attributeEvents = new List<CharacterAttributeEvent>();
        foreach (var sceneCharacter in model.SceneCharacters)
        {
            // Each character's full history is fetched and filtered to this scene, with one call
            // per character.
            attributeEvents.AddRange((await characters.ListAttributeEventsByCharacterAsync(sceneCharacter.CharacterID)).Where(x => x.SceneID == model.SceneID));
        }

        model.CharacterAttributeEvents = attributeEvents;
        model.CharacterKnowledge = await characters.ListKnowledgeBySceneAsync(model.SceneID);
        model.RelationshipEvents = await characters.ListRelationshipEventsBySceneAsync(model.SceneID);
        // The character options list every character of the project, not only those in the scene.
        model.CharacterOptions = ChapterService.ToSelectList(await characters.ListCharactersAsync(projectId), x => x.CharacterID, x => x.CharacterName);
        model.CharacterRoleOptions = ChapterService.ToSelectList(lookups.RoleTypes, x => x.CharacterRoleInSceneTypeID, x => x.TypeName);
        model.PresenceTypeOptions = ChapterService.ToSelectList(lookups.PresenceTypes, x => x.PresenceTypeID, x => x.TypeName);
        model.CharacterAttributeTypeOptions = ChapterService.ToSelectList(lookups.AttributeTypes, x => x.CharacterAttributeTypeID, x => x.TypeName);
        model.KnowledgeStateOptions = ChapterService.ToSelectList(lookups.KnowledgeStates, x => x.KnowledgeStateID, x => x.StateName);
        // Each relationship is labelled with both character names and its type in brackets.
        model.RelationshipOptions = ChapterService.ToSelectList(await characters.ListRelationshipsByProjectAsync(projectId), x => x.CharacterRelationshipID, x => $"{x.CharacterAName} and {x.CharacterBName} ({x.RelationshipTypeName})");
        model.RelationshipTypeOptions = ChapterService.ToSelectList(lookups.RelationshipTypes, x => x.RelationshipTypeID, x => x.TypeName);
        model.RelationshipStateOptions = ChapterService.ToSelectList(lookups.RelationshipStates, x => x.RelationshipStateID, x => x.StateName);
    }

    /// <summary>
    /// The scene's workflow, notes, checklist and attachments. The draft statuses run from planned
    /// to final; a stored status outside the list is offered too, so the form keeps it.
    /// </summary>
    private async Task LoadWritingAsync(SceneEditViewModel model)
    {
        // The workflow is read first, because its DraftStatus chooses the selected option below.
        model.Workflow = await writerWorkspace.GetWorkflowAsync(model.SceneID);
        model.Notes = await writerWorkspace.ListNotesAsync(model.SceneID);
        model.ChecklistItems = await writerWorkspace.ListChecklistItemsAsync(model.SceneID);
        model.Attachments = await writerWorkspace.ListAttachmentsAsync(model.SceneID);
        model.SceneNoteTypeOptions = ChapterService.ToSelectList(await writerWorkspace.ListNoteTypesAsync(), x => x.SceneNoteTypeID, x => x.TypeName);
        model.SceneAttachmentTypeOptions = ChapterService.ToSelectList(await writerWorkspace.ListAttachmentTypesAsync(), x => x.SceneAttachmentTypeID, x => x.TypeName);
        // Example: a stored 'Drafted' leaves six options with Drafted selected, and a stored 'On
        // hold' is appended as a seventh and selected; Distinct drops the duplicate when the
        // status is already listed.
        model.DraftStatusOptions = DraftStatuses.Append(model.Workflow.DraftStatus).Distinct()
            .Select(x => new SelectListItem(x, x, x == model.Workflow.DraftStatus)).ToList();
    }

    /// <summary>
    /// Listed in workflow order, which is the order the dropdown shows.
    /// </summary>
    private static readonly string[] DraftStatuses = { "Planned", "Drafting", "Drafted", "Revising", "Polishing", "Final" };

    /// <summary>
    /// The bounds and description are copied onto each input beside its value and notes.
    /// </summary>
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
