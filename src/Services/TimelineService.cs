/*
 * Builds the timeline page model for a project and handles its settings, saved presets and
 * drag-and-drop edits. GetAsync loads the stored settings (or defaults), the project's timeline
 * data, asset and character events and, when a warning filter is set, the matching warnings. It
 * narrows the scenes through every filter, then builds the book and chapter tree and each lane's
 * scene slots from that one narrowed list, so cards and lanes line up column for column. The drop
 * methods turn a drag on the page into calls on the scene, character, asset and location services,
 * and either return null or throw when a drop cannot be applied.
 */
using Microsoft.AspNetCore.Mvc.Rendering;
using PlotLine.Data;
using PlotLine.Models;
using PlotLine.ViewModels;

namespace PlotLine.Services;

/// <summary>
/// The project timeline, its settings, presets and drop actions. The timeline shows one book, or
/// all, in story order; every other filter narrows the scenes shown, and the lanes follow them.
/// </summary>
public sealed class TimelineService(
    ITimelineRepository timeline,
    ITimelinePresetRepository presets,
    ITimelineSettingsRepository settings,
    IProjectRepository projects,
    IBookRepository books,
    ISceneRepository sceneData,
    IPlotRepository plots,
    IAssetRepository assetData,
    ICharacterRepository characterData,
    ILocationRepository locationData,
    ILookupRepository lookups,
    IWarningRepository warnings,
    ISceneDependencyRepository dependencies,
    ISceneService scenes,
    ICharacterService characters,
    IAssetService assets,
    ILocationService locations,
    IContinuityValidationService continuity) : ITimelineService
{
    /// <summary>
    /// A project that never saved its settings shows every lane but the metric shape, which needs
    /// metrics chosen first.
    /// </summary>
    private static ProjectTimelineSettings DefaultSettings(int projectId) => new()
    {
        ProjectID = projectId,
        ShowSceneCards = true,
        ShowPlotLines = true,
        ShowStoryAssets = true,
        ShowCharacterAppearances = true,
        ShowWarnings = true
    };

    /// <summary>
    /// Null when the project does not exist.
    /// </summary>
    public async Task<TimelineViewModel> GetAsync(TimelineFilterViewModel filter)
    {
        var projectId = filter.ProjectID;
        // A project with no saved settings row gets DefaultSettings, so the metric shape starts
        // off and every other lane starts on.
        var stored = await settings.GetAsync(projectId) ?? DefaultSettings(projectId);
        // The metric types chosen in settings decide which metric points the repository returns
        // for the shape.
        var metricIds = (await settings.ListMetricSettingsAsync(projectId)).Select(x => x.MetricTypeID).ToList();
        // The Involves checks for PlotLine and PlotThread read data.ThreadEvents, so the last
        // argument below is true whenever such a filter or focus is set, even with the plot lane
        // hidden.
        var plotFilter = filter.PlotLineID.HasValue || filter.PlotThreadID.HasValue || filter.FocusType is "PlotLine" or "PlotThread";
        var data = await timeline.GetByProjectAsync(projectId, filter.BookID, stored.ShowMetricShape, metricIds, stored.ShowPlotLines || plotFilter);
        if (data.Project is null)
        {
            // The signature is non-nullable, but callers get null here and must check for it.
            return null!;
        }

        // Assets and characters load even when their lanes are off, because the asset, character,
        // location and focus filters read these events.
        var (assetList, assetEvents) = await assetData.GetTimelineAsync(projectId, filter.BookID);
        var (characterList, appearances) = await characterData.GetTimelineAsync(projectId, filter.BookID);
        // Any warning option counts, including the two include flags, because they change which
        // warnings are fetched and counted.
        var warningFilter = filter.WarningSeverityID.HasValue || filter.WarningTypeID.HasValue || filter.ShowWarningsOnly
            || filter.IncludeDismissedWarnings || filter.IncludeIntentionalWarnings;
        // Without a warning filter no warnings are fetched, and the lane's counts come from the
        // continuity service further down.
        var sceneWarnings = warningFilter
            ? await warnings.ListAsync(projectId, filter.BookID, null, filter.WarningTypeID, filter.WarningSeverityID, null, filter.IncludeDismissedWarnings, filter.IncludeIntentionalWarnings)
            : [];

        // Matches a scene to a focus or filter target; a null or unknown type returns true, so an
        // unrecognised focus type hides nothing. A location matches the scene's primary location
        // or any appearance's location, entry or exit.
        bool Involves(string? type, int id, Scene scene) => type switch
        {
            "Character" => appearances.Any(x => x.SceneID == scene.SceneID && x.CharacterID == id),
            "StoryAsset" => assetEvents.Any(x => x.SceneID == scene.SceneID && x.StoryAssetID == id),
            "PlotLine" => data.ThreadEvents.Any(x => x.SceneID == scene.SceneID && x.PlotLineID == id),
            "PlotThread" => data.ThreadEvents.Any(x => x.SceneID == scene.SceneID && x.PlotThreadID == id),
            "Location" => scene.PrimaryLocationID == id
                || appearances.Any(x => x.SceneID == scene.SceneID && (x.LocationID == id || x.EntryLocationID == id || x.ExitLocationID == id)),
            "Scene" => scene.SceneID == id,
            _ => true
        };

        // Ranges are positions in story order; an unknown end of a range leaves that side open.
        var chapterOrder = data.Chapters.Select(x => x.ChapterID).ToList();
        // Scene order is the order of data.Scenes, which the ranges below rely on as story order.
        var sceneOrder = data.Scenes.Select(x => x.SceneID).ToList();
        // IndexOf gives -1 for a missing id, so an unknown from id passes every scene, while the
        // to side needs Contains because -1 would fail them all. With order [10, 20, 30], from 20
        // and to 30, id 10 fails (0 < 1) and id 30 passes. A from after its to leaves nothing.
        bool InRange(List<int> order, int id, int? fromId, int? toId) =>
            (fromId is not int from || order.IndexOf(id) >= order.IndexOf(from))
            && (toId is not int to || !order.Contains(to) || order.IndexOf(id) <= order.IndexOf(to));

        // Every filter is ANDed and passes when unset. Warnings narrow scenes only for severity,
        // type or warnings-only; the two include flags alone hide no scene.
        var shown = data.Scenes.Where(scene =>
            InRange(chapterOrder, scene.ChapterID, filter.ChapterFromID, filter.ChapterToID)
            && InRange(sceneOrder, scene.SceneID, filter.SceneFromID, filter.SceneToID)
            && (filter.PlotLineID is not int plotLineId || Involves("PlotLine", plotLineId, scene))
            && (filter.PlotThreadID is not int threadId || Involves("PlotThread", threadId, scene))
            && (filter.StoryAssetID is not int assetId || Involves("StoryAsset", assetId, scene))
            && (filter.CharacterID is not int characterId || Involves("Character", characterId, scene))
            && (filter.LocationID is not int locationId || Involves("Location", locationId, scene))
            && (!warningFilter || !(filter.WarningSeverityID.HasValue || filter.WarningTypeID.HasValue || filter.ShowWarningsOnly)
                || sceneWarnings.Any(x => x.SceneID == scene.SceneID))
            && (filter.RevisionStatusID is not int statusId || scene.RevisionStatusID == statusId)
            && (filter.ScenePurposeTypeID is not int purposeId || data.PurposeLabels.Any(x => x.SceneID == scene.SceneID && x.ScenePurposeTypeID == purposeId))
            && (filter.POVCharacterID is not int povId || scene.POVCharacterID == povId)
            && (filter.FocusID is not int focusId || Involves(filter.FocusType, focusId, scene)))
            .ToList();

        // With a filter that narrows the scenes, chapters and books left empty are hidden; without
        // one, an empty chapter stays so that scenes can be dropped into it.
        var narrowed = shown.Count != data.Scenes.Count;
        // When no scene was filtered out, narrowed is false, so a filter that matches every scene
        // still keeps empty chapters and books with no chapters.
        var timelineBooks = data.Books.Select(book => new BookTimelineViewModel
        {
            Book = book,
            Chapters = data.Chapters.Where(x => x.BookID == book.BookID)
                .Select(chapter => new ChapterTimelineViewModel { Chapter = chapter, Scenes = shown.Where(x => x.ChapterID == chapter.ChapterID).ToList() })
                .Where(x => !narrowed || x.Scenes.Count > 0)
                .ToList()
        }).Where(x => !narrowed || x.Chapters.Count > 0).ToList();

        var warningLookups = await warnings.GetLookupsAsync();
        var sceneLookups = await lookups.GetAllAsync();
        var characterLookups = await characterData.GetLookupsAsync();
        var locationLookups = await locationData.GetLookupsAsync();
        var assetLookups = await assetData.GetLookupsAsync();
        // Labels read "Book 2 / Ch 3.5: Title", where 0.## drops trailing zeros. First throws if a
        // chapter's book is not among data.Books, and ToDictionary throws on a duplicate
        // ChapterID.
        var chapterLabels = data.Chapters.ToDictionary(x => x.ChapterID, x => $"Book {data.Books.First(b => b.BookID == x.BookID).BookNumber} / Ch {x.ChapterNumber:0.##}: {x.ChapterTitle}");
        // Each lane holds one slot per shown scene, in the same order, with an empty list where
        // nothing happens, so lanes line up with the cards. Chapter and scene options use all
        // loaded scenes, not just the shown ones.
        var model = new TimelineViewModel
        {
            Project = data.Project,
            SelectedBookID = filter.BookID,
            SelectedSceneID = filter.SelectedSceneID,
            Filter = filter,
            Settings = stored,
            Books = timelineBooks,
            PurposeLabels = data.PurposeLabels,
            MetricTypes = data.MetricTypes,
            MetricPoints = data.MetricPoints,
            PlotLineLanes = stored.ShowPlotLines
                ? data.PlotLines.Select(line => new PlotLineLaneViewModel
                {
                    PlotLine = line,
                    SceneSlots = shown.Select(scene => new PlotLaneSceneViewModel { Scene = scene, Events = data.ThreadEvents.Where(x => x.SceneID == scene.SceneID && x.PlotLineID == line.PlotLineID).ToList() }).ToList()
                }).ToList()
                : [],
            AssetLanes = stored.ShowStoryAssets
                ? assetList.Select(asset => new AssetLaneViewModel
                {
                    Asset = asset,
                    SceneSlots = shown.Select(scene => new AssetLaneSceneViewModel { Scene = scene, Events = assetEvents.Where(x => x.SceneID == scene.SceneID && x.StoryAssetID == asset.StoryAssetID).ToList() }).ToList()
                }).ToList()
                : [],
            CharacterLanes = stored.ShowCharacterAppearances
                ? characterList.Select(character => new CharacterLaneViewModel
                {
                    Character = character,
                    SceneSlots = shown.Select(scene => new CharacterLaneSceneViewModel { Scene = scene, Appearances = appearances.Where(x => x.SceneID == scene.SceneID && x.CharacterID == character.CharacterID).ToList() }).ToList()
                }).ToList()
                : [],
            // The lane counts what the warning filters show, or else the open warnings.
            WarningCounts = !stored.ShowWarnings ? []
                : warningFilter ? sceneWarnings.Where(x => x.SceneID.HasValue).GroupBy(x => x.SceneID!.Value).Select(x => new SceneWarningCount { SceneID = x.Key, WarningCount = x.Count() }).ToList()
                : await continuity.GetSceneCountsAsync(projectId, filter.BookID),
            DependencyCounts = await dependencies.GetCountsAsync(projectId, filter.BookID),
            LocationRelationships = await locationData.ListRelationshipsByProjectAsync(projectId),
            Presets = await presets.ListAsync(projectId, filter.BookID),
            BookOptions = (await books.ListByProjectAsync(projectId)).Select(x => new SelectListItem($"Book {x.BookNumber}: {x.BookTitle}", x.BookID.ToString())).ToList(),
            ChapterOptions = data.Chapters.Select(x => new SelectListItem(chapterLabels[x.ChapterID], x.ChapterID.ToString())).ToList(),
            SceneOptions = data.Scenes.Select(x => new SelectListItem($"{chapterLabels[x.ChapterID]} / Scene {x.SceneNumber:0.##}: {x.SceneTitle}", x.SceneID.ToString())).ToList(),
            PlotLineOptions = ChapterService.ToSelectList(await plots.ListPlotLinesAsync(projectId), x => x.PlotLineID, x => x.PlotLineName),
            PlotThreadOptions = ChapterService.ToSelectList(await plots.ListPlotThreadsByProjectAsync(projectId), x => x.PlotThreadID, x => x.ThreadTitle),
            StoryAssetOptions = ChapterService.ToSelectList(assetList, x => x.StoryAssetID, x => x.AssetName),
            CharacterOptions = ChapterService.ToSelectList(characterList, x => x.CharacterID, x => x.CharacterName),
            LocationOptions = ChapterService.ToSelectList(await locationData.ListByProjectAsync(projectId), x => x.LocationID, x => x.LocationName),
            WarningSeverityOptions = ChapterService.ToSelectList(warningLookups.Severities, x => x.WarningSeverityID, x => x.SeverityName),
            WarningTypeOptions = ChapterService.ToSelectList(warningLookups.WarningTypes, x => x.WarningTypeID, x => x.TypeName),
            RevisionStatusOptions = ChapterService.ToSelectList(sceneLookups.RevisionStatuses, x => x.RevisionStatusID, x => x.StatusName),
            ScenePurposeOptions = ChapterService.ToSelectList(sceneLookups.ScenePurposeTypes, x => x.ScenePurposeTypeID, x => x.PurposeName),
            CharacterRoleOptions = ChapterService.ToSelectList(characterLookups.RoleTypes, x => x.CharacterRoleInSceneTypeID, x => x.TypeName),
            PresenceTypeOptions = ChapterService.ToSelectList(characterLookups.PresenceTypes, x => x.PresenceTypeID, x => x.TypeName),
            LocationRelationshipTypeOptions = ChapterService.ToSelectList(locationLookups.RelationshipTypes, x => x.LocationRelationshipTypeID, x => x.TypeName),
            AssetEventTypeOptions = ChapterService.ToSelectList(assetLookups.AssetEventTypes, x => x.AssetEventTypeID, x => x.TypeName),
            AssetStateOptions = ChapterService.ToSelectList(assetLookups.AssetStates, x => x.AssetStateID, x => x.StateName)
        };

        // The selected scene opens in the panel with the editor's forms, which come back here.
        if (filter.SelectedSceneID is int selectedId && sceneOrder.Contains(selectedId) && await scenes.GetEditAsync(selectedId) is { } selected)
        {
            // The scene has to be in the loaded data but may be hidden by other filters; the
            // return fields send the editor's forms back to this timeline and book.
            selected.ReturnProjectID = projectId;
            selected.ReturnBookID = filter.BookID;
            selected.ReturnToTimeline = true;
            model.SelectedScene = selected;
        }

        return model;
    }

    /// <summary>
    /// Null when the project does not exist.
    /// </summary>
    public async Task<TimelineSettingsViewModel> GetSettingsAsync(int projectId)
    {
        // Checks the project first, so a missing project gives null instead of a default settings
        // model.
        if (await projects.GetAsync(projectId) is null)
        {
            return null!;
        }

        var stored = await settings.GetAsync(projectId) ?? DefaultSettings(projectId);
        // IsSelected on each metric option comes from this stored list, so the form opens with the
        // saved choices ticked.
        var selectedIds = (await settings.ListMetricSettingsAsync(projectId)).Select(x => x.MetricTypeID).ToList();
        return new TimelineSettingsViewModel
        {
            ProjectID = projectId,
            ShowSceneCards = stored.ShowSceneCards,
            ShowMetricShape = stored.ShowMetricShape,
            ShowPlotLines = stored.ShowPlotLines,
            ShowStoryAssets = stored.ShowStoryAssets,
            ShowCharacterAppearances = stored.ShowCharacterAppearances,
            ShowWarnings = stored.ShowWarnings,
            SelectedMetricTypeIDs = selectedIds,
            MetricOptions = (await settings.ListMetricTypesAsync(projectId)).Select(x => new TimelineMetricSettingOptionViewModel
            {
                MetricTypeID = x.MetricTypeID,
                MetricName = x.MetricName,
                Description = x.Description,
                SortOrder = x.SortOrder,
                IsSelected = selectedIds.Contains(x.MetricTypeID)
            }).ToList()
        };
    }

    /// <summary>
    /// Copies the flags and passes the chosen metric ids along with them; the project is not
    /// checked here.
    /// </summary>
    public Task SaveSettingsAsync(TimelineSettingsViewModel model) => settings.SaveAsync(new ProjectTimelineSettings
    {
        ProjectID = model.ProjectID,
        ShowSceneCards = model.ShowSceneCards,
        ShowMetricShape = model.ShowMetricShape,
        ShowPlotLines = model.ShowPlotLines,
        ShowStoryAssets = model.ShowStoryAssets,
        ShowCharacterAppearances = model.ShowCharacterAppearances,
        ShowWarnings = model.ShowWarnings
    }, model.SelectedMetricTypeIDs);

    /// <summary>
    /// The whole posted filter is kept as JSON; the book and focus are also stored as columns.
    /// </summary>
    public Task<int> SavePresetAsync(TimelinePresetSaveViewModel model) => presets.SaveAsync(new TimelineViewPreset
    {
        ProjectID = model.ProjectID,
        BookID = model.BookID,
        PresetName = model.PresetName?.Trim() ?? string.Empty,
        FilterJson = System.Text.Json.JsonSerializer.Serialize(model.Filter),
        VisibilityJson = model.VisibilityJson,
        FocusType = model.Filter.FocusType,
        FocusID = model.Filter.FocusID
    });

    public Task<TimelineViewPreset?> GetPresetAsync(int timelineViewPresetId) => presets.GetAsync(timelineViewPresetId);

    public Task ArchivePresetAsync(int timelineViewPresetId) => presets.ArchiveAsync(timelineViewPresetId);

    /// <summary>
    /// Dropped on a scene, the scene goes before or after it; dropped on a chapter, to its start
    /// or end. The chapter it lands in is renumbered and the project revalidated. Null, and nothing
    /// moved, when the scene or the place it was dropped on is unknown.
    /// </summary>
    public async Task<ContinuityValidationSummary> MoveSceneByDropAsync(TimelineSceneDropMoveViewModel model)
    {
        // An unknown moved scene returns null before any lookup of the target.
        if (await sceneData.GetAsync(model.SceneID) is null)
        {
            return null!;
        }

        int chapterId;
        // An anchor scene wins over TargetChapterID when both are posted.
        if (model.AnchorSceneID is int anchorId)
        {
            var anchor = await sceneData.GetAsync(anchorId);
            // Dropping a scene on itself is treated like an unknown anchor: nothing moves.
            if (anchor is null || anchorId == model.SceneID)
            {
                return null!;
            }

            // Any position other than "Before", including null, becomes "After".
            await scenes.MoveRelativeAsync(model.SceneID, anchorId, model.Position == "Before" ? "Before" : "After");
            // The anchor's chapter, read before the move, is the chapter the scene lands in and so
            // the one renumbered below.
            chapterId = anchor.ChapterID;
        }
        else
        {
            // A missing target chapter becomes 0 and any position other than "End" becomes
            // "Start"; renumbering is requested in the request itself.
            var request = new SceneMoveRequestViewModel { SceneID = model.SceneID, TargetChapterID = model.TargetChapterID ?? 0, Position = model.Position == "End" ? "End" : "Start", RenumberScenes = true };
            // The preview serves as a check, and a null preview moves nothing. This branch returns
            // the move's own result and skips the renumber and revalidation below.
            return await scenes.GetMovePreviewAsync(request) is null ? null! : await scenes.MoveToChapterAsync(request);
        }

        // Only the relative move needs this, because the move call above does not renumber.
        await scenes.RenumberChapterAsync(chapterId);
        return await continuity.ValidateAfterSceneMoveAsync(model.ProjectID, null);
    }

    /// <summary>
    /// Maps the drop straight onto the service's create model, with no checks of its own.
    /// </summary>
    public Task AddCharacterByDropAsync(TimelineSceneCharacterDropViewModel model) => characters.AddSceneCharacterAsync(new SceneCharacterCreateViewModel
    {
        SceneID = model.SceneID,
        CharacterID = model.CharacterID,
        RoleInSceneTypeID = model.RoleInSceneTypeID,
        PresenceTypeID = model.PresenceTypeID,
        LocationID = model.LocationID,
        ReturnProjectID = model.ReturnProjectID,
        ReturnBookID = model.ReturnBookID
    });

    public async Task AddAssetEventByDropAsync(TimelineAssetEventDropViewModel model)
    {
        // An event dropped without an asset is refused before anything is saved.
        if (model.StoryAssetID is null)
        {
            throw new InvalidOperationException("Drag an asset onto a scene.");
        }

        await assets.AddAssetEventAsync(new AssetEventCreateViewModel
        {
            SceneID = model.SceneID,
            StoryAssetID = model.StoryAssetID,
            AssetEventTypeID = model.AssetEventTypeID,
            ToStateID = model.ToStateID,
            EventTitle = model.EventTitle ?? string.Empty,
            ReturnProjectID = model.ReturnProjectID,
            ReturnBookID = model.ReturnBookID
        });
    }

    /// <summary>
    /// The new dependency takes the "Requires" type, as the asset list's drop does.
    /// </summary>
    public async Task AddAssetDependencyByDropAsync(TimelineAssetDependencyDropViewModel model)
    {
        // If "Requires" is absent the first type is used; with no types at all, First throws.
        var types = (await assetData.GetLookupsAsync()).AssetDependencyTypes;
        // A source equal to its target short-circuits, so no save is attempted and the error below
        // is thrown. Otherwise a result above 0 counts as saved, and a missing return project
        // becomes 0.
        var saved = model.SourceAssetID != model.TargetAssetID && await assets.SaveDependencyAsync(new AssetDependencyEditViewModel
        {
            ProjectID = model.ReturnProjectID ?? 0,
            SourceAssetID = model.SourceAssetID,
            TargetAssetID = model.TargetAssetID,
            AssetDependencyTypeID = types.FirstOrDefault(x => x.TypeName == "Requires")?.AssetDependencyTypeID ?? types.First().AssetDependencyTypeID
        }) > 0;
        if (!saved)
        {
            throw new InvalidOperationException("Asset dependency not saved: drop one asset on another asset of this project.");
        }
    }

    public async Task AddLocationRelationshipByDropAsync(TimelineLocationRelationshipDropViewModel model)
    {
        var saved = await locations.SaveRelationshipAsync(new LocationRelationshipEditViewModel
        {
            ProjectID = model.ProjectID,
            FromLocationID = model.FromLocationID,
            ToLocationID = model.ToLocationID,
            LocationRelationshipTypeID = model.LocationRelationshipTypeID,
            IsBidirectional = model.IsBidirectional,
            CanHearNormalSpeech = model.CanHearNormalSpeech,
            CanHearLoudNoise = model.CanHearLoudNoise,
            CanSeeMovement = model.CanSeeMovement,
            CanSeeClearly = model.CanSeeClearly,
            CanTravelDirectly = model.CanTravelDirectly,
            Notes = model.Notes
        });
        // A result of 0 from the service means nothing was saved, and the drop is reported as an
        // error.
        if (saved == 0)
        {
            throw new InvalidOperationException("Location relationship not saved: drop one location on another location of this project.");
        }
    }
}
