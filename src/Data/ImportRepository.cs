/*
 * Builds a new project and all of its child records from a parsed import package, inside one
 * database transaction. The saves go through stored procedures called with Dapper on a single
 * connection. ImportAsync works in a fixed order: project, characters, locations, location
 * parents, books with chapters, scenes and appearances, plot lines with threads and events, story
 * assets, then scene dependencies. The order matters because later steps resolve IDs from name and
 * scene maps that earlier steps fill in. Lookup tables are read once into an ImportLookupIds
 * record, and the Resolve helpers map free-text labels from the package to those IDs, with
 * fallbacks. The same alias and name-key matching drives GetSkippedOptionalFields and
 * GetUnresolvedWarnings, which report from the package alone what was kept only as text or could
 * not be linked.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Dapper;
using PlotLine.Models;

namespace PlotLine.Data;

/// <summary>
/// Holds only the connection factory, and each public call creates its own connection. All
/// per-import state, such as the name maps, scene map and counters, lives in locals of ImportAsync,
/// so one instance can serve separate imports.
/// </summary>
public sealed class ImportRepository : IImportRepository
{
    /// <summary>
    /// Added as the last text part of almost every description, summary and note the import writes.
    /// Because CombineText drops case-insensitive duplicates, the marker appears once even when it
    /// is passed twice.
    /// </summary>
    private const string ImportMarker = "Imported via JSON Import Phase 1F";
    private readonly ISqlConnectionFactory _connectionFactory;

    public ImportRepository(ISqlConnectionFactory connectionFactory)
    {
        _connectionFactory = connectionFactory;
    }

    /// <summary>
    /// Counts non-archived projects whose name equals the given title and reports whether there is
    /// at least one, so a caller can check for a clash before importing. Archived projects with the
    /// same name do not count.
    /// </summary>
    public async Task<bool> ProjectTitleExistsAsync(string projectTitle)
    {
        using var connection = _connectionFactory.CreateConnection();

        const string sql = @"SELECT COUNT(1)
FROM dbo.Projects
WHERE IsArchived = 0 AND ProjectName = @ProjectName;";

        // The connection is not opened here; Dapper opens a closed connection for the duration of
        // the command and closes it afterwards.
        var count = await connection.ExecuteScalarAsync<int>(sql, new { ProjectName = projectTitle });
        return count > 0;
    }

    /// <summary>
    /// Writes the whole package as one new project and returns counts of what was created, plus the
    /// skipped-field notes and unresolved-reference warnings. Items that cannot be linked are
    /// stored as text or skipped rather than failing the import. Any exception rolls back every row
    /// written so far and is rethrown to the caller.
    /// </summary>
    public async Task<ImportResult> ImportAsync(PlotLineImportPackage package, string importedProjectTitle)
    {
        using var connection = _connectionFactory.CreateConnection();
        // Opened explicitly because BeginTransaction needs an open connection. Every command below
        // passes the same transaction, so all rows commit or roll back together.
        connection.Open();

        using var transaction = connection.BeginTransaction();

        try
        {
            var booksCreated = 0;
            var chaptersCreated = 0;
            var scenesCreated = 0;
            var charactersCreated = 0;
            var locationsCreated = 0;
            var sceneCharacterAppearancesCreated = 0;
            var plotLinesCreated = 0;
            var plotThreadsCreated = 0;
            var threadEventsCreated = 0;
            var storyAssetsCreated = 0;
            var assetStatesCreated = 0;
            var assetEventsCreated = 0;
            var assetCustodyEventsCreated = 0;
            var sceneDependenciesCreated = 0;
            // Both lists are built from the package alone, before anything is written. They
            // describe what the matching rules below will do, not what the database actually
            // returned.
            var skippedOptionalFields = GetSkippedOptionalFields(package);
            var unresolvedWarnings = GetUnresolvedWarnings(package);

            // Case-insensitive maps from normalized name keys to new database IDs. A value of 0
            // marks a key shared by two different records, and ResolveId treats such a key as
            // unmatched. sceneMap is keyed by SceneKey ("book/chapter/scene" order numbers), which
            // is what events, states and dependencies use to point at scenes.
            var characterMap = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            var locationMap = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            var sceneMap = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            // A non-blank title from the caller overrides the package title. Both are trimmed, so
            // a title of "  My Saga " becomes "My Saga".
            var projectName = string.IsNullOrWhiteSpace(importedProjectTitle)
                ? Clean(package.Project.Title)
                : Clean(importedProjectTitle);
            // Read inside the transaction before any insert. If the Planned, Relative or Unknown
            // lookup rows are missing, this throws and nothing is written.
            var lookupIds = await GetLookupIdsAsync(connection, transaction);

            const string projectSql = "dbo.Project_Save";

            // Passing ID 0 asks the procedure for a new project, and the single int row it returns
            // is used as the parent ID for everything else. The description joins the package
            // description, its notes and the metadata block from ImportMetadata.
            var projectId = await connection.QuerySingleAsync<int>(
                projectSql,
                new
                {
                    ProjectID = 0,
                    ProjectName = projectName,
                    GenreMetricPresetKey = (string?)null,
                    Description = CombineText(package.Project.Description, package.Project.Notes, ImportMetadata(package))
                },
                transaction,
                commandType: CommandType.StoredProcedure);

            // Creates one character per distinct name. A later entry whose Name already resolves,
            // through aliases and name keys, to a created character is skipped as a duplicate, and
            // so is any entry whose display name and name are both blank.
            foreach (var character in package.Characters)
            {
                var name = Clean(DisplayName(character.DisplayName, character.Name));
                if (name.Length == 0 || ResolveId(characterMap, character.Name, package.Aliases.Characters).HasValue)
                {
                    continue;
                }

                const string characterSql = "dbo.Character_Save";

                // CharacterImportance comes from NormalizeCharacterImportance: a role word such as
                // "lead" gives 10, and otherwise the numeric importance is bucketed to 10, 6 or 2,
                // or null. ShortName is trimmed and cut to 100 characters.
                var characterId = await connection.QuerySingleAsync<int>(
                    characterSql,
                    new
                    {
                        CharacterID = 0,
                        ProjectID = projectId,
                        CharacterName = name,
                        ShortName = Truncate(character.ShortName, 100),
                        Sex = (string?)null,
                        BirthDate = (DateTime?)null,
                        AgeAtSeriesStart = (int?)null,
                        AgeReferenceSceneID = (int?)null,
                        Height = (string?)null,
                        EyeColour = (string?)null,
                        CharacterImportance = NormalizeCharacterImportance(character.Role, character.Importance),
                        ShowInQuickAddBar = false,
                        DefaultDescription = CombineText(character.Description, character.Notes, ImportMarker)
                    },
                    transaction,
                    commandType: CommandType.StoredProcedure);
                // Both Name and DisplayName are registered, so scenes can refer to a character by
                // either. If a display name equals a key already held by a different character,
                // that key becomes 0 and matches neither of them.
                AddLookupKeys(characterMap, character.Name, characterId);
                AddLookupKeys(characterMap, character.DisplayName, characterId);
                charactersCreated++;
            }

            // First pass: every location is created with no parent. A parent may appear later in
            // the list than its child, so parents can only be resolved once all locations have
            // IDs.
            foreach (var location in package.Locations)
            {
                var name = Clean(DisplayName(location.DisplayName, location.Name));
                if (name.Length == 0 || ResolveId(locationMap, location.Name, package.Aliases.Locations).HasValue)
                {
                    continue;
                }

                const string locationSql = "dbo.Location_Save";

                var locationId = await connection.QuerySingleAsync<int>(
                    locationSql,
                    new
                    {
                        LocationID = 0,
                        ProjectID = projectId,
                        ParentLocationID = (int?)null,
                        LocationName = name,
                        LocationTypeID = LookupLocationTypeId(lookupIds, location.Type),
                        ShowInQuickAddBar = false,
                        Description = CombineText(location.Description, location.Notes, ImportMarker)
                    },
                    transaction,
                    commandType: CommandType.StoredProcedure);
                AddLookupKeys(locationMap, location.Name, locationId);
                AddLookupKeys(locationMap, location.DisplayName, locationId);
                locationsCreated++;
            }

            // Second pass: only locations that name a parent are touched. Each is re-saved under
            // its existing ID with the parent resolved from locationMap, and the other fields are
            // sent again with the same values as the first pass. If either side fails to resolve,
            // the location keeps no parent.
            foreach (var location in package.Locations.Where(x => !string.IsNullOrWhiteSpace(x.ParentLocationName)))
            {
                var locationId = ResolveId(locationMap, location.Name, package.Aliases.Locations);
                var parentLocationId = ResolveId(locationMap, location.ParentLocationName, package.Aliases.Locations);
                if (!locationId.HasValue || !parentLocationId.HasValue)
                {
                    continue;
                }

                const string parentSql = "dbo.Location_Save";

                await connection.QuerySingleAsync<int>(
                    parentSql,
                    new
                    {
                        LocationID = locationId.Value,
                        ProjectID = projectId,
                        ParentLocationID = parentLocationId.Value,
                        LocationName = Clean(DisplayName(location.DisplayName, location.Name)),
                        LocationTypeID = LookupLocationTypeId(lookupIds, location.Type),
                        ShowInQuickAddBar = false,
                        Description = CombineText(location.Description, location.Notes, ImportMarker)
                    },
                    transaction,
                    commandType: CommandType.StoredProcedure);
            }

            // Books are created in SeriesOrder, chapters in Order and scenes in Order. BookNumber
            // takes SeriesOrder, and a book marked as depending on the previous one gets that fact
            // written as a sentence in its description.
            foreach (var book in package.Books.OrderBy(x => x.SeriesOrder))
            {
                const string bookSql = "dbo.Book_Save";

                var bookId = await connection.QuerySingleAsync<int>(
                    bookSql,
                    new
                    {
                        BookID = 0,
                        ProjectID = projectId,
                        BookTitle = Clean(FormatBookTitle(book)),
                        BookNumber = book.SeriesOrder,
                        Description = CombineText(
                            book.Description,
                            book.DependsOnPreviousBook ? "Depends on previous book." : null,
                            book.Notes,
                            ImportMarker)
                    },
                    transaction,
                    commandType: CommandType.StoredProcedure);
                booksCreated++;

                // Every chapter gets the revision status named Planned. ChapterNumber is stored as
                // given, while the scene key below uses chapter.Order, so references in the
                // package must use Order values.
                foreach (var chapter in book.Chapters.OrderBy(x => x.Order))
                {
                    const string chapterSql = "dbo.Chapter_Save";

                    var chapterId = await connection.QuerySingleAsync<int>(
                        chapterSql,
                        new
                        {
                            ChapterID = 0,
                            BookID = bookId,
                            ChapterNumber = chapter.ChapterNumber,
                            ChapterTitle = Clean(chapter.Title),
                            Summary = CombineText(chapter.Summary, chapter.Notes, ImportMarker),
                            RevisionStatusID = lookupIds.RevisionStatusID
                        },
                        transaction,
                        commandType: CommandType.StoredProcedure);
                    chaptersCreated++;

                    // A scene's location and POV are resolved against maps that are already
                    // complete, because all characters and locations were created before any book.
                    foreach (var scene in chapter.Scenes.OrderBy(x => x.Order))
                    {
                        var locationId = ResolveId(locationMap, scene.LocationName, package.Aliases.Locations);
                        var povCharacterId = ResolveId(characterMap, scene.PovCharacterName, package.Aliases.Characters);

                        const string sceneSql = "dbo.Scene_Save";

                        // A POV or location name is copied into the summary as a labelled line
                        // only when it did not resolve. For example, an unmatched location "Old
                        // Mill" adds "Location: Old Mill" instead of setting PrimaryLocationID.
                        // DateTimeText is kept as relative-time text, cut to 200 characters, with
                        // time mode Relative and confidence Unknown.
                        var sceneId = await connection.QuerySingleAsync<int>(
                            sceneSql,
                            new
                            {
                                SceneID = 0,
                                ChapterID = chapterId,
                                SceneNumber = scene.SceneNumber,
                                SceneTitle = Clean(scene.Title),
                                Summary = CombineText(
                                    scene.Summary,
                                    povCharacterId.HasValue ? null : MetadataLine("POV", scene.PovCharacterName),
                                    locationId.HasValue ? null : MetadataLine("Location", scene.LocationName),
                                    scene.Notes,
                                    ImportMarker),
                                TimeModeID = lookupIds.TimeModeID,
                                StartDateTime = (DateTime?)null,
                                EndDateTime = (DateTime?)null,
                                DurationAmount = (decimal?)null,
                                DurationUnitID = (int?)null,
                                RelativeTimeText = Truncate(scene.DateTimeText, 200),
                                TimeConfidenceID = lookupIds.TimeConfidenceID,
                                ScenePurposeNotes = CombineText(scene.PurposeText),
                                SceneOutcomeNotes = CombineText(scene.OutcomeText),
                                RevisionStatusID = lookupIds.RevisionStatusID,
                                PrimaryLocationID = locationId
                            },
                            transaction,
                            commandType: CommandType.StoredProcedure);
                        scenesCreated++;

                        // The save procedure is not passed a POV, so a resolved POV is written
                        // with a direct update on the new scene inside the same transaction.
                        if (povCharacterId.HasValue)
                        {
                            const string povSql = "UPDATE dbo.Scenes SET POVCharacterID = @POVCharacterID, UpdatedDate = UTC_TIMESTAMP() WHERE SceneID = @SceneID;";

                            await connection.ExecuteAsync(
                                povSql,
                                new
                                {
                                    SceneID = sceneId,
                                    POVCharacterID = povCharacterId.Value
                                },
                                transaction);
                        }

                        // Writes one appearance per distinct resolved character. Each appearance
                        // uses the scene's resolved location (possibly null), and the raw role and
                        // importance are kept as text in its notes.
                        foreach (var appearance in BuildSceneAppearances(scene, povCharacterId, characterMap, package.Aliases.Characters))
                        {
                            const string appearanceSql = "dbo.SceneCharacter_Save";

                            await connection.QuerySingleAsync<int>(
                                appearanceSql,
                                new
                                {
                                    SceneCharacterID = 0,
                                    SceneID = sceneId,
                                    CharacterID = appearance.CharacterId,
                                    RoleInSceneTypeID = ResolveRoleTypeId(lookupIds, appearance.RoleInScene),
                                    PresenceTypeID = ResolvePresenceTypeId(lookupIds, appearance.RoleInScene),
                                    LocationID = locationId,
                                    EntryLocationID = (int?)null,
                                    ExitLocationID = (int?)null,
                                    AppearanceNotes = CombineText(
                                        MetadataLine("Imported role", appearance.RoleInScene),
                                        MetadataLine("Importance", appearance.Importance?.ToString()),
                                        appearance.Notes),
                                    OutfitDescription = (string?)null,
                                    EmotionalState = (string?)null,
                                    KnowledgeNotes = (string?)null,
                                    PhysicalCondition = (string?)null
                                },
                                transaction,
                                commandType: CommandType.StoredProcedure);
                            sceneCharacterAppearancesCreated++;
                        }

                        // Recorded after the scene's own rows are written. Two scenes with the
                        // same book, chapter and scene order share a key, and the later one
                        // replaces the earlier in the map.
                        sceneMap[SceneKey(book.SeriesOrder, chapter.Order, scene.Order)] = sceneId;
                    }
                }
            }

            // Plot lines with a blank Name are skipped together with all of their threads and
            // events.
            foreach (var plotLine in package.PlotLines)
            {
                if (string.IsNullOrWhiteSpace(plotLine.Name))
                {
                    continue;
                }

                const string plotLineSql = "dbo.PlotLine_Save";

                // SortOrder follows creation order in steps of ten: the first created plot line
                // gets 10 and the third gets 30, and skipped entries leave no gap. IsMainPlot is
                // set only when Type is exactly "Main Plot", ignoring case and surrounding spaces.
                var plotLineId = await connection.QuerySingleAsync<int>(
                    plotLineSql,
                    new
                    {
                        PlotLineID = 0,
                        ProjectID = projectId,
                        ParentPlotLineID = (int?)null,
                        PlotLineName = Clean(DisplayName(plotLine.DisplayName, plotLine.Name)),
                        PlotLineTypeID = ResolvePlotLineTypeId(lookupIds, plotLine.Type),
                        Description = CombineText(
                            plotLine.Description,
                            MetadataLine("Type", plotLine.Type),
                            MetadataLine("Importance", plotLine.Importance?.ToString()),
                            plotLine.Notes,
                            ImportMarker),
                        BookID = (int?)null,
                        SortOrder = (plotLinesCreated + 1) * 10,
                        Colour = "#2f6f63",
                        IsMainPlot = string.Equals(plotLine.Type?.Trim(), "Main Plot", StringComparison.OrdinalIgnoreCase),
                        IsVisibleOnTimeline = true
                    },
                    transaction,
                    commandType: CommandType.StoredProcedure);
                plotLinesCreated++;

                // Threads with a blank Name are skipped together with their events. Importance is
                // clamped to 1–10, with 5 when it is absent.
                foreach (var thread in plotLine.Threads)
                {
                    if (string.IsNullOrWhiteSpace(thread.Name))
                    {
                        continue;
                    }

                    const string threadSql = "dbo.PlotThread_Save";

                    var threadId = await connection.QuerySingleAsync<int>(
                        threadSql,
                        new
                        {
                            PlotThreadID = 0,
                            PlotLineID = plotLineId,
                            ThreadTitle = Clean(DisplayName(thread.DisplayName, thread.Name)),
                            ThreadTypeID = ResolveThreadTypeId(lookupIds, thread.Type),
                            ThreadStatusID = ResolveThreadStatusId(lookupIds, thread.Status),
                            Importance = ClampImportance(thread.Importance),
                            Summary = CombineText(
                                thread.Description,
                                MetadataLine("Status", thread.Status),
                                thread.Notes,
                                ImportMarker),
                            IntroducedSceneID = (int?)null,
                            PlannedResolutionSceneID = (int?)null,
                            ActualResolutionSceneID = (int?)null
                        },
                        transaction,
                        commandType: CommandType.StoredProcedure);
                    plotThreadsCreated++;

                    // Per thread, at most one event is imported for each scene. A second event
                    // that points at the same scene is silently dropped, and it is not reported in
                    // the warnings.
                    var importedEventKeys = new HashSet<int>();
                    foreach (var threadEvent in thread.Events)
                    {
                        // An event whose book, chapter or scene order is missing, or does not
                        // match an imported scene, is skipped here. GetUnresolvedWarnings has
                        // already reported it.
                        if (!TryResolveThreadEventScene(sceneMap, threadEvent, out var sceneId) ||
                            importedEventKeys.Contains(sceneId))
                        {
                            continue;
                        }

                        const string eventSql = "dbo.ThreadEvent_Save";

                        // A blank title falls back to the trimmed summary, and if both are blank
                        // to a fixed default text. A title that is not blank is trimmed and cut to
                        // 200 characters.
                        await connection.QuerySingleAsync<int>(
                            eventSql,
                            new
                            {
                                ThreadEventID = 0,
                                PlotThreadID = threadId,
                                SceneID = sceneId,
                                EventTypeID = ResolveThreadEventTypeId(lookupIds, threadEvent.EventType),
                                EventTitle = Truncate(Clean(threadEvent.Title).Length == 0 ? Clean(threadEvent.Summary) : threadEvent.Title, 200) ?? "Imported thread event",
                                EventDescription = CombineText(
                                    threadEvent.Summary,
                                    MetadataLine("Event type", threadEvent.EventType),
                                    MetadataLine("Impact", threadEvent.Impact),
                                    MetadataLine("Importance", threadEvent.Importance?.ToString()),
                                    threadEvent.Notes,
                                    ImportMarker)
                            },
                            transaction,
                            commandType: CommandType.StoredProcedure);

                        importedEventKeys.Add(sceneId);
                        threadEventsCreated++;
                    }
                }
            }

            // Used as the scene for initial-custody events. It is whichever entry the dictionary
            // yields first, and it is 0 when no scenes were imported, which turns off custody
            // events below.
            var firstSceneId = sceneMap.Values.FirstOrDefault();

            // Assets with a blank Name are skipped along with their states and events. Owner and
            // location names that do not resolve are kept as labelled lines in the description.
            foreach (var asset in package.StoryAssets)
            {
                if (string.IsNullOrWhiteSpace(asset.Name))
                {
                    continue;
                }

                var initialLocationId = ResolveId(locationMap, asset.InitialLocationName, package.Aliases.Locations);
                var initialOwnerCharacterId = ResolveId(characterMap, asset.InitialOwnerCharacterName, package.Aliases.Characters);
                const string assetSql = "dbo.StoryAsset_Save";

                // The current state comes from the first state with a non-blank name, and only if
                // that name matches an active AssetStates row; otherwise it is null.
                // CurrentLocationID is the resolved initial location, or null.
                var storyAssetId = await connection.QuerySingleAsync<int>(
                    assetSql,
                    new
                    {
                        StoryAssetID = 0,
                        ProjectID = projectId,
                        AssetName = Clean(DisplayName(asset.DisplayName, asset.Name)),
                        AssetKindID = ResolveAssetKindId(lookupIds, asset.Type),
                        Description = CombineText(
                            asset.Description,
                            MetadataLine("Type", asset.Type),
                            initialOwnerCharacterId.HasValue ? null : MetadataLine("Initial owner", asset.InitialOwnerCharacterName),
                            initialLocationId.HasValue ? null : MetadataLine("Initial location", asset.InitialLocationName),
                            asset.Notes,
                            ImportMarker),
                        Importance = ClampImportance(asset.Importance),
                        CurrentStateID = ResolveAssetStateId(lookupIds, asset.States.FirstOrDefault(x => !string.IsNullOrWhiteSpace(x.StateName))?.StateName),
                        CurrentLocationID = initialLocationId,
                        IsResolved = false,
                        ShowInQuickAddBar = false
                    },
                    transaction,
                    commandType: CommandType.StoredProcedure);
                storyAssetsCreated++;

                // A resolved initial owner becomes a custody event on the first imported scene. It
                // uses the "Has" event type and "Has Custody" role when they exist, and the
                // owner's ID as text in CustodianCharacterIds. The owner is dropped if no scenes
                // were imported.
                if (initialOwnerCharacterId.HasValue && firstSceneId > 0)
                {
                    const string custodySql = "dbo.AssetCustodyEvent_Save";

                    await connection.QuerySingleAsync<int>(
                        custodySql,
                        new
                        {
                            AssetCustodyEventID = 0,
                            StoryAssetID = storyAssetId,
                            SceneID = firstSceneId,
                            AssetCustodyEventTypeID = ResolveAssetCustodyEventTypeId(lookupIds, "Has"),
                            Description = CombineText("Initial owner imported from JSON.", ImportMarker),
                            CustodianNames = (string?)null,
                            CustodianCharacterIds = initialOwnerCharacterId.Value.ToString(),
                            CustodyRoleID = ResolveCustodyRoleId(lookupIds, "Has Custody")
                        },
                        transaction,
                        commandType: CommandType.StoredProcedure);
                    assetCustodyEventsCreated++;
                }

                // Each asset state becomes a "State Changed" asset event, with at most one per
                // scene for this asset. ToStateID is null when the state name is not a known
                // lookup value.
                var importedStateKeys = new HashSet<int>();
                foreach (var state in asset.States)
                {
                    if (!TryResolveAssetStateScene(sceneMap, state, out var sceneId) || importedStateKeys.Contains(sceneId))
                    {
                        continue;
                    }

                    const string stateSql = "dbo.AssetEvent_Save";

                    await connection.QuerySingleAsync<int>(
                        stateSql,
                        new
                        {
                            AssetEventID = 0,
                            StoryAssetID = storyAssetId,
                            SceneID = sceneId,
                            AssetEventTypeID = ResolveAssetEventTypeId(lookupIds, "State Changed"),
                            FromStateID = (int?)null,
                            ToStateID = ResolveAssetStateId(lookupIds, state.StateName),
                            EventTitle = Truncate(Clean(state.StateName).Length == 0 ? "Imported asset state" : state.StateName, 200),
                            EventDescription = CombineText(state.Description, state.Notes, ImportMarker)
                        },
                        transaction,
                        commandType: CommandType.StoredProcedure);

                    importedStateKeys.Add(sceneId);
                    assetStatesCreated++;
                }

                var importedAssetEventKeys = new HashSet<int>();
                // Kept separate from importedStateKeys, so a state and an event for the same asset
                // can share a scene, but two events cannot.
                foreach (var assetEvent in asset.Events)
                {
                    if (!TryResolveAssetEventScene(sceneMap, assetEvent, out var sceneId) || importedAssetEventKeys.Contains(sceneId))
                    {
                        continue;
                    }

                    var eventLocationId = ResolveId(locationMap, assetEvent.LocationName, package.Aliases.Locations);
                    // When the event names a resolvable location, a scene-asset location row is
                    // written first with UpdateCurrentLocation set. That row carries the event's
                    // summary and notes.
                    if (eventLocationId.HasValue)
                    {
                        const string sceneLocationSql = "dbo.SceneAssetLocation_Save";

                        await connection.QuerySingleAsync<int>(
                            sceneLocationSql,
                            new
                            {
                                SceneAssetLocationID = 0,
                                SceneID = sceneId,
                                StoryAssetID = storyAssetId,
                                LocationID = eventLocationId.Value,
                                Description = CombineText(assetEvent.Summary, assetEvent.Notes, ImportMarker),
                                UpdateCurrentLocation = true
                            },
                            transaction,
                            commandType: CommandType.StoredProcedure);
                    }

                    const string assetEventSql = "dbo.AssetEvent_Save";

                    // The character name is always kept as text in the description, because asset
                    // events have no character column here. The location appears as text only when
                    // it did not resolve.
                    await connection.QuerySingleAsync<int>(
                        assetEventSql,
                        new
                        {
                            AssetEventID = 0,
                            StoryAssetID = storyAssetId,
                            SceneID = sceneId,
                            AssetEventTypeID = ResolveAssetEventTypeId(lookupIds, assetEvent.EventType),
                            FromStateID = (int?)null,
                            ToStateID = (int?)null,
                            EventTitle = Truncate(Clean(assetEvent.Title).Length == 0 ? Clean(assetEvent.Summary) : assetEvent.Title, 200) ?? "Imported asset event",
                            EventDescription = CombineText(
                                assetEvent.Summary,
                                MetadataLine("Event type", assetEvent.EventType),
                                MetadataLine("Character", assetEvent.CharacterName),
                                eventLocationId.HasValue ? null : MetadataLine("Location", assetEvent.LocationName),
                                assetEvent.Notes,
                                ImportMarker)
                        },
                        transaction,
                        commandType: CommandType.StoredProcedure);

                    importedAssetEventKeys.Add(sceneId);
                    assetEventsCreated++;
                }
            }

            // Case-insensitive set of "from/to/type" keys, so the same pair of scenes with the
            // same mapped type is written once. For example, scenes 12 and 40 with type 3 give
            // "12/40/3". The same pair with a different type is a separate row.
            var dependencyKeys = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var dependency in package.SceneDependencies)
            {
                // Skipped when either end does not resolve or both ends name the same scene, so a
                // dependency never points at its own scene.
                if (!TryResolveSceneReference(sceneMap, dependency.FromScene, out var fromSceneId) ||
                    !TryResolveSceneReference(sceneMap, dependency.ToScene, out var toSceneId) ||
                    fromSceneId == toSceneId)
                {
                    continue;
                }

                var dependencyTypeId = ResolveSceneDependencyTypeId(lookupIds, dependency.DependencyType);
                var dependencyKey = $"{fromSceneId}/{toSceneId}/{dependencyTypeId}";
                if (!dependencyKeys.Add(dependencyKey))
                {
                    continue;
                }

                const string dependencySql = "dbo.SceneDependency_Save";

                await connection.QuerySingleAsync<int>(
                    dependencySql,
                    new
                    {
                        SceneDependencyID = 0,
                        ProjectID = projectId,
                        SourceSceneID = fromSceneId,
                        TargetSceneID = toSceneId,
                        SceneDependencyTypeID = dependencyTypeId,
                        Description = CombineText(
                            dependency.Description,
                            MetadataLine("Dependency type", dependency.DependencyType),
                            MetadataLine("Strength", dependency.Strength),
                            dependency.Notes,
                            ImportMarker),
                        IsHardDependency = ResolveSceneDependencyStrength(dependency.Strength)
                    },
                    transaction,
                    commandType: CommandType.StoredProcedure);

                sceneDependenciesCreated++;
            }

            // Committed only after every section has finished. Any exception before this line
            // reaches the catch, and no partial project remains.
            transaction.Commit();

            // Both skipped counts come from the lists computed up front. Items dropped silently,
            // such as duplicate characters or repeated events on one scene, do not add to them.
            var result = new ImportResult
            {
                Succeeded = true,
                ProjectID = projectId,
                ProjectName = projectName,
                BooksCreated = booksCreated,
                ChaptersCreated = chaptersCreated,
                ScenesCreated = scenesCreated,
                CharactersCreated = charactersCreated,
                LocationsCreated = locationsCreated,
                SceneCharacterAppearancesCreated = sceneCharacterAppearancesCreated,
                PlotLinesCreated = plotLinesCreated,
                PlotThreadsCreated = plotThreadsCreated,
                ThreadEventsCreated = threadEventsCreated,
                StoryAssetsCreated = storyAssetsCreated,
                AssetStatesCreated = assetStatesCreated,
                AssetEventsCreated = assetEventsCreated,
                AssetCustodyEventsCreated = assetCustodyEventsCreated,
                SceneDependenciesCreated = sceneDependenciesCreated,
                SkippedItemCount = skippedOptionalFields.Count,
                UnresolvedReferenceCount = unresolvedWarnings.Count,
                SkippedOptionalFields = skippedOptionalFields,
                UnresolvedWarnings = unresolvedWarnings,
                Message = "Import complete."
            };

            return result;
        }
        catch
        {
            // The bare throw rethrows the original exception with its stack trace once the
            // rollback is done.
            transaction.Rollback();
            throw;
        }
    }

    /// <summary>
    /// Loads every lookup the import needs in one pass, within the caller's transaction. Three
    /// single IDs are found by fixed names, taking the lowest SortOrder if several rows share a
    /// name. The rest become case-insensitive name-to-ID dictionaries built from active rows only.
    /// </summary>
    private static async Task<ImportLookupIds> GetLookupIdsAsync(IDbConnection connection, IDbTransaction transaction)
    {
        const string revisionSql = @"SELECT RevisionStatusID FROM dbo.RevisionStatuses WHERE StatusName = N'Planned' ORDER BY SortOrder LIMIT 1;";
        const string timeModeSql = @"SELECT TimeModeID FROM dbo.TimeModes WHERE TimeModeName = N'Relative' ORDER BY SortOrder LIMIT 1;";
        const string timeConfidenceSql = @"SELECT TimeConfidenceID FROM dbo.TimeConfidences WHERE TimeConfidenceName = N'Unknown' ORDER BY SortOrder LIMIT 1;";
        const string locationTypeSql = @"SELECT LocationTypeID AS LookupID, TypeName FROM dbo.LocationTypes WHERE IsActive = 1;";
        const string roleTypeSql = @"SELECT CharacterRoleInSceneTypeID AS LookupID, TypeName FROM dbo.CharacterRoleInSceneTypes WHERE IsActive = 1;";
        const string presenceTypeSql = @"SELECT PresenceTypeID AS LookupID, TypeName FROM dbo.PresenceTypes WHERE IsActive = 1;";
        const string plotLineTypeSql = @"SELECT PlotLineTypeID AS LookupID, TypeName FROM dbo.PlotLineTypes WHERE IsActive = 1;";
        const string threadTypeSql = @"SELECT ThreadTypeID AS LookupID, TypeName FROM dbo.ThreadTypes WHERE IsActive = 1;";
        const string threadStatusSql = @"SELECT ThreadStatusID AS LookupID, StatusName FROM dbo.ThreadStatuses WHERE IsActive = 1;";
        const string threadEventTypeSql = @"SELECT ThreadEventTypeID AS LookupID, TypeName FROM dbo.ThreadEventTypes WHERE IsActive = 1;";
        const string sceneDependencyTypeSql = @"SELECT SceneDependencyTypeID AS LookupID, TypeName FROM dbo.SceneDependencyTypes WHERE IsActive = 1;";
        const string assetKindSql = @"SELECT AssetKindID AS LookupID, KindName AS TypeName FROM dbo.AssetKinds WHERE IsActive = 1;";
        const string assetStateSql = @"SELECT AssetStateID AS LookupID, StateName AS TypeName FROM dbo.AssetStates WHERE IsActive = 1;";
        const string assetEventTypeSql = @"SELECT AssetEventTypeID AS LookupID, TypeName FROM dbo.AssetEventTypes WHERE IsActive = 1;";
        const string assetCustodyEventTypeSql = @"SELECT AssetCustodyEventTypeID AS LookupID, TypeName FROM dbo.AssetCustodyEventTypes WHERE IsActive = 1;";
        const string custodyRoleSql = @"SELECT CustodyRoleID AS LookupID, RoleName AS TypeName FROM dbo.CustodyRoles WHERE IsActive = 1;";

        // QuerySingleOrDefaultAsync with int? gives null when the query returns no row, which the
        // check after all queries turns into an exception.
        var revisionStatusId = await connection.QuerySingleOrDefaultAsync<int?>(revisionSql, null, transaction);
        var timeModeId = await connection.QuerySingleOrDefaultAsync<int?>(timeModeSql, null, transaction);
        var timeConfidenceId = await connection.QuerySingleOrDefaultAsync<int?>(timeConfidenceSql, null, transaction);
        // ToDictionary throws if two active rows have names that differ only in case, because the
        // comparer treats them as the same key.
        var locationTypes = (await connection.QueryAsync<ImportLookupRow>(locationTypeSql, null, transaction))
            .ToDictionary(x => x.TypeName, x => x.LookupID, StringComparer.OrdinalIgnoreCase);
        var roleTypes = (await connection.QueryAsync<ImportLookupRow>(roleTypeSql, null, transaction))
            .ToDictionary(x => x.TypeName, x => x.LookupID, StringComparer.OrdinalIgnoreCase);
        var presenceTypes = (await connection.QueryAsync<ImportLookupRow>(presenceTypeSql, null, transaction))
            .ToDictionary(x => x.TypeName, x => x.LookupID, StringComparer.OrdinalIgnoreCase);
        var plotLineTypes = (await connection.QueryAsync<ImportLookupRow>(plotLineTypeSql, null, transaction))
            .ToDictionary(x => x.TypeName, x => x.LookupID, StringComparer.OrdinalIgnoreCase);
        var threadTypes = (await connection.QueryAsync<ImportLookupRow>(threadTypeSql, null, transaction))
            .ToDictionary(x => x.TypeName, x => x.LookupID, StringComparer.OrdinalIgnoreCase);
        // Thread statuses expose StatusName instead of TypeName, so they are read into their own
        // row type.
        var threadStatuses = (await connection.QueryAsync<ImportStatusLookupRow>(threadStatusSql, null, transaction))
            .ToDictionary(x => x.StatusName, x => x.LookupID, StringComparer.OrdinalIgnoreCase);
        var threadEventTypes = (await connection.QueryAsync<ImportLookupRow>(threadEventTypeSql, null, transaction))
            .ToDictionary(x => x.TypeName, x => x.LookupID, StringComparer.OrdinalIgnoreCase);
        var sceneDependencyTypes = (await connection.QueryAsync<ImportLookupRow>(sceneDependencyTypeSql, null, transaction))
            .ToDictionary(x => x.TypeName, x => x.LookupID, StringComparer.OrdinalIgnoreCase);
        var assetKinds = (await connection.QueryAsync<ImportLookupRow>(assetKindSql, null, transaction))
            .ToDictionary(x => x.TypeName, x => x.LookupID, StringComparer.OrdinalIgnoreCase);
        var assetStates = (await connection.QueryAsync<ImportLookupRow>(assetStateSql, null, transaction))
            .ToDictionary(x => x.TypeName, x => x.LookupID, StringComparer.OrdinalIgnoreCase);
        var assetEventTypes = (await connection.QueryAsync<ImportLookupRow>(assetEventTypeSql, null, transaction))
            .ToDictionary(x => x.TypeName, x => x.LookupID, StringComparer.OrdinalIgnoreCase);
        var assetCustodyEventTypes = (await connection.QueryAsync<ImportLookupRow>(assetCustodyEventTypeSql, null, transaction))
            .ToDictionary(x => x.TypeName, x => x.LookupID, StringComparer.OrdinalIgnoreCase);
        var custodyRoles = (await connection.QueryAsync<ImportLookupRow>(custodyRoleSql, null, transaction))
            .ToDictionary(x => x.TypeName, x => x.LookupID, StringComparer.OrdinalIgnoreCase);

        // Only these three are required. An empty dictionary passes this check, but the resolvers
        // that fall back to Values.First() throw when their table has no active rows.
        if (!revisionStatusId.HasValue || !timeModeId.HasValue || !timeConfidenceId.HasValue)
        {
            throw new InvalidOperationException("Import lookup values are missing. Run the core database script before importing.");
        }

        return new ImportLookupIds(
            revisionStatusId.Value,
            timeModeId.Value,
            timeConfidenceId.Value,
            locationTypes,
            roleTypes,
            presenceTypes,
            plotLineTypes,
            threadTypes,
            threadStatuses,
            threadEventTypes,
            sceneDependencyTypes,
            assetKinds,
            assetStates,
            assetEventTypes,
            assetCustodyEventTypes,
            custodyRoles);
    }

    /// <summary>
    /// Joins a non-blank subtitle to the title with a colon and a space. Title "Book" with subtitle
    /// "Sub" gives "Book: Sub", and a blank subtitle leaves the title alone.
    /// </summary>
    private static string FormatBookTitle(ImportBookDto book)
    {
        return string.IsNullOrWhiteSpace(book.Subtitle)
            ? book.Title
            : $"{book.Title}: {book.Subtitle}";
    }

    /// <summary>
    /// Builds the project's metadata block: the marker, the current UTC time to the minute, then
    /// source, author, created date and description lines for whichever of those the package
    /// supplies.
    /// </summary>
    private static string ImportMetadata(PlotLineImportPackage package)
    {
        var sourceLine = string.IsNullOrWhiteSpace(package.Source) ? null : $"Source: {package.Source.Trim()}";
        return CombineText(
            ImportMarker,
            $"Imported at {DateTime.UtcNow:yyyy-MM-dd HH:mm} UTC",
            sourceLine,
            MetadataLine("Package created by", package.CreatedBy),
            MetadataLine("Package created date", package.CreatedDate),
            MetadataLine("Package description", package.Description)) ?? ImportMarker;
    }

    /// <summary>
    /// Lists a note for each kind of package data that the import keeps only as text, or maps
    /// loosely, rather than storing in its own column. Each note appears at most once, whatever the
    /// number of affected items. Name checks use keys built from the package's own characters and
    /// locations, so the result does not need the database.
    /// </summary>
    internal static IReadOnlyList<string> GetSkippedOptionalFields(PlotLineImportPackage package)
    {
        var skipped = new List<string>();
        var characterNames = BuildNameKeySet(package.Characters.SelectMany(x => new[] { x.Name, x.DisplayName }));
        var locationNames = BuildNameKeySet(package.Locations.SelectMany(x => new[] { x.Name, x.DisplayName }));

        // A scene POV counts as text-only when, after alias substitution, none of its name keys
        // matches any character Name or DisplayName key. This mirrors the scene-summary fallback
        // in ImportAsync.
        var hasTextPov = package.Books
            .SelectMany(x => x.Chapters)
            .SelectMany(x => x.Scenes)
            .Any(scene => !string.IsNullOrWhiteSpace(scene.PovCharacterName)
                && !ContainsNameKey(characterNames, ResolveAlias(scene.PovCharacterName!, package.Aliases.Characters)));

        var hasTextLocations = package.Books
            .SelectMany(x => x.Chapters)
            .SelectMany(x => x.Scenes)
            .Any(scene => !string.IsNullOrWhiteSpace(scene.LocationName)
                && !ContainsNameKey(locationNames, ResolveAlias(scene.LocationName!, package.Aliases.Locations)));

        // Any present value triggers these notes, because the import always writes importance,
        // impact, character and dependency labels into descriptions.
        var hasPlotLineImportance = package.PlotLines.Any(plotLine => plotLine.Importance.HasValue);
        var hasThreadEventImpactOrImportance = package.PlotLines
            .SelectMany(plotLine => plotLine.Threads.SelectMany(thread => thread.Events))
            .Any(threadEvent => threadEvent.Importance.HasValue || !string.IsNullOrWhiteSpace(threadEvent.Impact));

        var hasAssetEventCharacter = package.StoryAssets
            .SelectMany(asset => asset.Events)
            .Any(assetEvent => !string.IsNullOrWhiteSpace(assetEvent.CharacterName));

        var hasDependencyLabels = package.SceneDependencies
            .Any(dependency => !string.IsNullOrWhiteSpace(dependency.DependencyType) || !string.IsNullOrWhiteSpace(dependency.Strength));

        if (hasTextPov)
        {
            skipped.Add("POV character names were stored as plain text in scene summaries; Character records were not created.");
        }

        if (hasTextLocations)
        {
            skipped.Add("Location names were stored as plain text in scene summaries; Location records were not created.");
        }

        if (hasPlotLineImportance)
        {
            skipped.Add("Plot line importance was stored as text in plot line descriptions; PlotLine records do not have an importance column.");
        }

        if (hasThreadEventImpactOrImportance)
        {
            skipped.Add("Thread event impact and importance were stored in event descriptions.");
        }

        if (hasAssetEventCharacter)
        {
            skipped.Add("Asset event character names were stored in event descriptions.");
        }

        if (hasDependencyLabels)
        {
            skipped.Add("Scene dependency type and strength labels were mapped to existing dependency fields and preserved in descriptions.");
        }

        return skipped;
    }

    /// <summary>
    /// Builds the warning list behind UnresolvedReferenceCount: names that match no character or
    /// location, and scene references that match no imported scene. Within each category, labels
    /// are trimmed and de-duplicated ignoring case, so a name that is unmatched in ten scenes
    /// yields one warning.
    /// </summary>
    internal static IReadOnlyList<string> GetUnresolvedWarnings(PlotLineImportPackage package)
    {
        var warnings = new List<string>();
        var characterNames = BuildNameKeySet(package.Characters.SelectMany(x => new[] { x.Name, x.DisplayName }));
        var locationNames = BuildNameKeySet(package.Locations.SelectMany(x => new[] { x.Name, x.DisplayName }));
        var scenes = package.Books.SelectMany(x => x.Chapters).SelectMany(x => x.Scenes).ToList();

        foreach (var pov in scenes
                     .Select(scene => scene.PovCharacterName?.Trim())
                     .Where(name => !string.IsNullOrWhiteSpace(name)
                                    && !ContainsNameKey(characterNames, ResolveAlias(name!, package.Aliases.Characters)))
                     .Distinct(StringComparer.OrdinalIgnoreCase))
        {
            warnings.Add($"Unmatched POV character: {pov}");
        }

        foreach (var location in scenes
                     .Select(scene => scene.LocationName?.Trim())
                     .Where(name => !string.IsNullOrWhiteSpace(name)
                                    && !ContainsNameKey(locationNames, ResolveAlias(name!, package.Aliases.Locations)))
                     .Distinct(StringComparer.OrdinalIgnoreCase))
        {
            warnings.Add($"Unmatched scene location: {location}");
        }

        foreach (var sceneCharacter in scenes
                     .SelectMany(scene => scene.SceneCharacters)
                     .Select(sceneCharacter => sceneCharacter.CharacterName?.Trim())
                     .Where(name => !string.IsNullOrWhiteSpace(name)
                                    && !ContainsNameKey(characterNames, ResolveAlias(name!, package.Aliases.Characters)))
                     .Distinct(StringComparer.OrdinalIgnoreCase))
        {
            warnings.Add($"Unmatched scene character: {sceneCharacter}");
        }

        // Built with the same SceneKey format ImportAsync uses for sceneMap, so a reference found
        // here is one the import can resolve.
        var sceneKeys = package.Books
            .SelectMany(book => book.Chapters.SelectMany(chapter => chapter.Scenes.Select(scene => SceneKey(book.SeriesOrder, chapter.Order, scene.Order))))
            .ToHashSet(StringComparer.OrdinalIgnoreCase);

        // Untitled events are labelled by their 1-based position in their thread, for example
        // "Main / Secret / Event 2". An event is reported when any of its three orders is missing
        // or the key matches no scene.
        foreach (var threadEvent in package.PlotLines
                     .SelectMany(plotLine => plotLine.Threads.SelectMany(thread => thread.Events.Select((threadEvent, index) => new
                     {
                         PlotLineName = DisplayName(plotLine.DisplayName, plotLine.Name),
                         ThreadName = DisplayName(thread.DisplayName, thread.Name),
                         EventTitle = string.IsNullOrWhiteSpace(threadEvent.Title) ? $"Event {index + 1}" : threadEvent.Title.Trim(),
                         Event = threadEvent
                     })))
                     .Where(x => x.Event.BookOrder is null || x.Event.ChapterOrder is null || x.Event.SceneOrder is null || !sceneKeys.Contains(SceneKey(
                         x.Event.BookOrder.GetValueOrDefault(),
                         x.Event.ChapterOrder.GetValueOrDefault(),
                         x.Event.SceneOrder.GetValueOrDefault())))
                     .Select(x => $"{x.PlotLineName} / {x.ThreadName} / {x.EventTitle}")
                     .Distinct(StringComparer.OrdinalIgnoreCase))
        {
            warnings.Add($"Unresolved thread event scene reference: {threadEvent}");
        }

        foreach (var character in package.StoryAssets
                     .Select(asset => asset.InitialOwnerCharacterName?.Trim())
                     .Concat(package.StoryAssets.SelectMany(asset => asset.Events.Select(assetEvent => assetEvent.CharacterName?.Trim())))
                     .Where(name => !string.IsNullOrWhiteSpace(name)
                                    && !ContainsNameKey(characterNames, ResolveAlias(name!, package.Aliases.Characters)))
                     .Distinct(StringComparer.OrdinalIgnoreCase))
        {
            warnings.Add($"Unmatched asset character: {character}");
        }

        foreach (var location in package.StoryAssets
                     .Select(asset => asset.InitialLocationName?.Trim())
                     .Concat(package.StoryAssets.SelectMany(asset => asset.Events.Select(assetEvent => assetEvent.LocationName?.Trim())))
                     .Where(name => !string.IsNullOrWhiteSpace(name)
                                    && !ContainsNameKey(locationNames, ResolveAlias(name!, package.Aliases.Locations)))
                     .Distinct(StringComparer.OrdinalIgnoreCase))
        {
            warnings.Add($"Unmatched asset location: {location}");
        }

        foreach (var state in package.StoryAssets
                     .SelectMany(asset => asset.States.Select((state, index) => new
                     {
                         AssetName = DisplayName(asset.DisplayName, asset.Name),
                         Label = string.IsNullOrWhiteSpace(state.StateName) ? $"State {index + 1}" : state.StateName.Trim(),
                         State = state
                     }))
                     .Where(x => x.State.BookOrder is null || x.State.ChapterOrder is null || x.State.SceneOrder is null || !sceneKeys.Contains(SceneKey(
                         x.State.BookOrder.GetValueOrDefault(),
                         x.State.ChapterOrder.GetValueOrDefault(),
                         x.State.SceneOrder.GetValueOrDefault())))
                     .Select(x => $"{x.AssetName} / state / {x.Label}")
                     .Distinct(StringComparer.OrdinalIgnoreCase))
        {
            warnings.Add($"Unresolved asset state scene reference: {state}");
        }

        foreach (var assetEvent in package.StoryAssets
                     .SelectMany(asset => asset.Events.Select((assetEvent, index) => new
                     {
                         AssetName = DisplayName(asset.DisplayName, asset.Name),
                         Label = string.IsNullOrWhiteSpace(assetEvent.Title) ? $"Event {index + 1}" : assetEvent.Title.Trim(),
                         Event = assetEvent
                     }))
                     .Where(x => x.Event.BookOrder is null || x.Event.ChapterOrder is null || x.Event.SceneOrder is null || !sceneKeys.Contains(SceneKey(
                         x.Event.BookOrder.GetValueOrDefault(),
                         x.Event.ChapterOrder.GetValueOrDefault(),
                         x.Event.SceneOrder.GetValueOrDefault())))
                     .Select(x => $"{x.AssetName} / event / {x.Label}")
                     .Distinct(StringComparer.OrdinalIgnoreCase))
        {
            warnings.Add($"Unresolved asset event scene reference: {assetEvent}");
        }

        // Each dependency is checked at both ends. A missing reference prints "(missing)" and
        // missing parts print "?", for example "Dependency 2 toScene -> 1/?/3".
        foreach (var dependency in package.SceneDependencies
                     .SelectMany((dependency, index) => new[]
                     {
                         new { Label = $"Dependency {index + 1} fromScene", Reference = dependency.FromScene },
                         new { Label = $"Dependency {index + 1} toScene", Reference = dependency.ToScene }
                     })
                     .Where(x => x.Reference is null || x.Reference.BookOrder is null || x.Reference.ChapterOrder is null || x.Reference.SceneOrder is null || !sceneKeys.Contains(SceneKey(
                         x.Reference.BookOrder.GetValueOrDefault(),
                         x.Reference.ChapterOrder.GetValueOrDefault(),
                         x.Reference.SceneOrder.GetValueOrDefault())))
                     .Select(x => $"{x.Label} -> {SceneReferenceKey(x.Reference)}")
                     .Distinct(StringComparer.OrdinalIgnoreCase))
        {
            warnings.Add($"Unresolved scene dependency reference: {dependency}");
        }

        return warnings;
    }

    /// <summary>
    /// Produces at most one appearance per resolved character in a scene. Names that are blank or
    /// do not resolve are dropped here and reported by GetUnresolvedWarnings.
    /// </summary>
    private static IEnumerable<ImportAppearance> BuildSceneAppearances(
        ImportSceneDto scene,
        int? povCharacterId,
        IReadOnlyDictionary<string, int> characterMap,
        Dictionary<string, string>? aliases)
    {
        var appearances = new Dictionary<int, ImportAppearance>();

        foreach (var sceneCharacter in scene.SceneCharacters)
        {
            if (string.IsNullOrWhiteSpace(sceneCharacter.CharacterName)
                || ResolveId(characterMap, sceneCharacter.CharacterName, aliases) is not { } characterId)
            {
                continue;
            }

            // Keyed by character ID, so a character listed twice, even under two aliases, keeps
            // only the last entry's role, importance and notes.
            appearances[characterId] = new ImportAppearance(
                characterId,
                sceneCharacter.RoleInScene,
                sceneCharacter.Importance,
                sceneCharacter.Notes);
        }

        // A resolved POV character who is not listed among the scene characters is added with role
        // "POV", which maps to the POV Character role and the Present presence. A listed POV
        // character keeps the role given in the list.
        if (povCharacterId is { } povId && !appearances.ContainsKey(povId))
        {
            appearances[povId] = new ImportAppearance(povId, "POV", null, "Auto-added from povCharacterName.");
        }

        return appearances.Values;
    }

    /// <summary>
    /// Applies aliases, then tries the exact normalized key and then the punctuation-free key,
    /// returning the first positive ID. A key marked ambiguous (0) is passed over, so "J.R." can
    /// still match through "JR" if only the dotted key is ambiguous. Blank names give null.
    /// </summary>
    private static int? ResolveId(IReadOnlyDictionary<string, int> map, string? name, Dictionary<string, string>? aliases)
    {
        var resolved = ResolveAlias(name, aliases);
        foreach (var key in CandidateNameKeys(resolved))
        {
            if (map.TryGetValue(key, out var id) && id > 0)
            {
                return id;
            }
        }

        return null;
    }

    /// <summary>
    /// Registers every candidate key of a name under the record's ID. A key already held by a
    /// different ID is set to 0 and stays 0 from then on. For example, if "Sam" is one character's
    /// Name and another's DisplayName, "SAM" then resolves to neither.
    /// </summary>
    private static void AddLookupKeys(Dictionary<string, int> map, string? name, int id)
    {
        foreach (var key in CandidateNameKeys(name))
        {
            if (map.TryGetValue(key, out var existingId) && existingId != id)
            {
                map[key] = 0;
                continue;
            }

            map[key] = id;
        }
    }

    /// <summary>
    /// Collects the candidate keys of every non-blank name into a case-insensitive set. Unlike the
    /// ID maps, it keeps no note of keys shared between records.
    /// </summary>
    private static HashSet<string> BuildNameKeySet(IEnumerable<string?> names)
    {
        var set = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        foreach (var name in names)
        {
            foreach (var key in CandidateNameKeys(name))
            {
                set.Add(key);
            }
        }

        return set;
    }

    /// <summary>
    /// True when either candidate key of the name is in the set. "Dr. Who" tests both "DR. WHO" and
    /// "DR WHO".
    /// </summary>
    private static bool ContainsNameKey(HashSet<string> keys, string? name)
    {
        return CandidateNameKeys(name).Any(keys.Contains);
    }

    /// <summary>
    /// Returns the collapsed name, or an alias value when any candidate key of the name equals a
    /// candidate key of an alias entry. The first such entry in dictionary order wins. Substitution
    /// is one step only: the returned value is not looked up again. Blank input gives an empty
    /// string, which yields no keys.
    /// </summary>
    private static string? ResolveAlias(string? name, Dictionary<string, string>? aliases)
    {
        if (string.IsNullOrWhiteSpace(name))
        {
            return string.Empty;
        }

        var cleaned = CollapseSpaces(name);
        if (aliases is null || aliases.Count == 0)
        {
            return cleaned;
        }

        // Compares keys, not raw strings, so aliases {"Dr. Smith": "John Smith"} turn "dr  smith"
        // into "John Smith". The search scans every alias for every candidate key.
        foreach (var candidate in CandidateNameKeys(cleaned))
        {
            foreach (var pair in aliases)
            {
                if (CandidateNameKeys(pair.Key).Contains(candidate, StringComparer.OrdinalIgnoreCase))
                {
                    return CollapseSpaces(pair.Value);
                }
            }
        }

        return cleaned;
    }

    /// <summary>
    /// Lazily yields up to two keys: the trimmed, space-collapsed, upper-cased name, and a version
    /// with punctuation removed when that differs and is not empty. "  J.R.  Ewing" gives "J.R.
    /// EWING" and "JR EWING"; a blank name gives none.
    /// </summary>
    private static IEnumerable<string> CandidateNameKeys(string? name)
    {
        var normalized = NormalizeNameKey(name!);
        if (normalized.Length == 0)
        {
            yield break;
        }

        yield return normalized;

        // Removing punctuation can leave doubled or edge spaces, as in "A - B" becoming "A  B", so
        // the result is collapsed again to "A B".
        var punctuationInsensitive = new string(normalized.Where(ch => !char.IsPunctuation(ch)).ToArray());
        punctuationInsensitive = CollapseSpaces(punctuationInsensitive);
        if (punctuationInsensitive.Length > 0 && punctuationInsensitive != normalized)
        {
            yield return punctuationInsensitive;
        }
    }

    /// <summary>
    /// Upper-casing with the invariant culture makes the keys independent of the current culture's
    /// casing rules.
    /// </summary>
    private static string NormalizeNameKey(string? value)
        => CollapseSpaces(value).ToUpperInvariant();

    /// <summary>
    /// Trims the value, then replaces each run of whitespace characters, including tabs and
    /// newlines, with a single space. "a \t\n b" becomes "a b", and null or blank input becomes an
    /// empty string.
    /// </summary>
    private static string CollapseSpaces(string? value)
    {
        var cleaned = Clean(value);
        if (cleaned.Length == 0)
        {
            return string.Empty;
        }

        var sb = new StringBuilder(cleaned.Length);
        var previousWasSpace = false;
        foreach (var ch in cleaned)
        {
            if (char.IsWhiteSpace(ch))
            {
                if (!previousWasSpace)
                {
                    sb.Append(' ');
                    previousWasSpace = true;
                }

                continue;
            }

            sb.Append(ch);
            previousWasSpace = false;
        }

        return sb.ToString();
    }

    /// <summary>
    /// Tries the trimmed type name as given, then the type named "Other". Unlike most resolvers, it
    /// returns null rather than an arbitrary row when neither exists, and the location is saved
    /// without a type.
    /// </summary>
    private static int? LookupLocationTypeId(ImportLookupIds lookupIds, string? type)
    {
        if (!string.IsNullOrWhiteSpace(type) && lookupIds.LocationTypeIds.TryGetValue(type.Trim(), out var exact))
        {
            return exact;
        }

        return lookupIds.LocationTypeIds.TryGetValue("Other", out var other) ? other : null;
    }

    /// <summary>
    /// Turns a free-text scene role into a role-in-scene type name, then looks it up. A blank role
    /// is treated as "Present", which maps to Main Participant.
    /// </summary>
    private static int? ResolveRoleTypeId(ImportLookupIds lookupIds, string? role)
    {
        var cleaned = Clean(role);
        if (cleaned.Length == 0)
        {
            cleaned = "Present";
        }

        // The checks run in order, so "POV" wins first and then any role containing protagonist,
        // main, major or lead. "Co-lead" and "Present" become Main Participant, "Secondary
        // villain" becomes Supporting Participant, "Mentioned" becomes Mentioned Only, and
        // "Antagonist" becomes Main Participant. Other text is looked up unchanged.
        var mapped = cleaned.Equals("POV", StringComparison.OrdinalIgnoreCase)
            ? "POV Character"
            : cleaned.Contains("protagonist", StringComparison.OrdinalIgnoreCase)
                || cleaned.Contains("main", StringComparison.OrdinalIgnoreCase)
                || cleaned.Contains("major", StringComparison.OrdinalIgnoreCase)
                || cleaned.Contains("lead", StringComparison.OrdinalIgnoreCase)
                || cleaned.Equals("Present", StringComparison.OrdinalIgnoreCase)
                    ? "Main Participant"
                    : cleaned.Equals("Supporting", StringComparison.OrdinalIgnoreCase)
                      || cleaned.Contains("secondary", StringComparison.OrdinalIgnoreCase)
                        ? "Supporting Participant"
                        : cleaned.Equals("Mentioned", StringComparison.OrdinalIgnoreCase)
                            ? "Mentioned Only"
                            : cleaned.Equals("Antagonist", StringComparison.OrdinalIgnoreCase)
                                ? "Main Participant"
                                : cleaned;

        // Falls back to Supporting Participant when the mapped name has no active row, and to null
        // if that row is missing too. For example, "Narrator" is tried as is, then as Supporting
        // Participant.
        return lookupIds.RoleTypeIds.TryGetValue(mapped, out var id)
            ? id
            : lookupIds.RoleTypeIds.TryGetValue("Supporting Participant", out var fallback)
                ? fallback
                : null;
    }

    /// <summary>
    /// Derives presence from the same role text used for the role type. Mentioned becomes Mentioned
    /// Only. Background, POV, Antagonist, Supporting and blank become Present. Any other role is
    /// looked up verbatim, falling back to Present and then to null.
    /// </summary>
    private static int? ResolvePresenceTypeId(ImportLookupIds lookupIds, string? role)
    {
        var cleaned = Clean(role);
        var mapped = cleaned.Equals("Mentioned", StringComparison.OrdinalIgnoreCase)
            ? "Mentioned Only"
            : cleaned.Equals("Background", StringComparison.OrdinalIgnoreCase)
                ? "Present"
                : cleaned.Equals("POV", StringComparison.OrdinalIgnoreCase)
                  || cleaned.Equals("Antagonist", StringComparison.OrdinalIgnoreCase)
                  || cleaned.Equals("Supporting", StringComparison.OrdinalIgnoreCase)
                    ? "Present"
                    : cleaned.Length == 0
                        ? "Present"
                        : cleaned;

        return lookupIds.PresenceTypeIds.TryGetValue(mapped, out var id)
            ? id
            : lookupIds.PresenceTypeIds.TryGetValue("Present", out var fallback)
                ? fallback
                : null;
    }

    /// <summary>
    /// Uses the exact type name if it exists, then "Side Plot", then the first loaded row. That
    /// last step throws when PlotLineTypes has no active rows, which rolls back the import.
    /// </summary>
    private static int ResolvePlotLineTypeId(ImportLookupIds lookupIds, string? type)
    {
        if (!string.IsNullOrWhiteSpace(type) && lookupIds.PlotLineTypeIds.TryGetValue(type.Trim(), out var exact))
        {
            return exact;
        }

        return lookupIds.PlotLineTypeIds.TryGetValue("Side Plot", out var fallback) ? fallback : lookupIds.PlotLineTypeIds.Values.First();
    }

    /// <summary>
    /// Same pattern as the plot-line type: exact name first, then "Question", then the first loaded
    /// row.
    /// </summary>
    private static int ResolveThreadTypeId(ImportLookupIds lookupIds, string? type)
    {
        if (!string.IsNullOrWhiteSpace(type) && lookupIds.ThreadTypeIds.TryGetValue(type.Trim(), out var exact))
        {
            return exact;
        }

        return lookupIds.ThreadTypeIds.TryGetValue("Question", out var fallback) ? fallback : lookupIds.ThreadTypeIds.Values.First();
    }

    /// <summary>
    /// Exact status name first, then "Planned", then the first loaded row. The raw status text is
    /// also kept in the thread summary.
    /// </summary>
    private static int ResolveThreadStatusId(ImportLookupIds lookupIds, string? status)
    {
        if (!string.IsNullOrWhiteSpace(status) && lookupIds.ThreadStatusIds.TryGetValue(status.Trim(), out var exact))
        {
            return exact;
        }

        return lookupIds.ThreadStatusIds.TryGetValue("Planned", out var fallback) ? fallback : lookupIds.ThreadStatusIds.Values.First();
    }

    /// <summary>
    /// Exact event type first, then "Mentioned", then the first loaded row. The raw type text is
    /// also kept in the event description.
    /// </summary>
    private static int ResolveThreadEventTypeId(ImportLookupIds lookupIds, string? eventType)
    {
        if (!string.IsNullOrWhiteSpace(eventType) && lookupIds.ThreadEventTypeIds.TryGetValue(eventType.Trim(), out var exact))
        {
            return exact;
        }

        return lookupIds.ThreadEventTypeIds.TryGetValue("Mentioned", out var fallback) ? fallback : lookupIds.ThreadEventTypeIds.Values.First();
    }

    /// <summary>
    /// Maps a role or a numeric importance onto three levels: 10, 6 and 2. Role words are checked
    /// first, in order, so "Minor lead" gives 10 because "lead" is tested before "minor". Text such
    /// as "Supporting" gives 6, and "Cameo" gives 2.
    /// </summary>
    private static int? NormalizeCharacterImportance(string? role, int? importance)
    {
        var cleaned = Clean(role).ToLowerInvariant();
        if (cleaned.Contains("protagonist", StringComparison.OrdinalIgnoreCase)
            || cleaned.Contains("main", StringComparison.OrdinalIgnoreCase)
            || cleaned.Contains("major", StringComparison.OrdinalIgnoreCase)
            || cleaned.Contains("lead", StringComparison.OrdinalIgnoreCase)
            || cleaned.Contains("antagonist", StringComparison.OrdinalIgnoreCase))
        {
            return 10;
        }

        if (cleaned.Contains("minor", StringComparison.OrdinalIgnoreCase)
            || cleaned.Contains("background", StringComparison.OrdinalIgnoreCase)
            || cleaned.Contains("cameo", StringComparison.OrdinalIgnoreCase))
        {
            return 2;
        }

        if (cleaned.Contains("support", StringComparison.OrdinalIgnoreCase)
            || cleaned.Contains("secondary", StringComparison.OrdinalIgnoreCase))
        {
            return 6;
        }

        // Used only when the role has none of those words. An importance of 9 gives 10, 5 gives 6,
        // 3 or any negative value gives 2, and null stays null, leaving the column empty.
        return importance switch
        {
            >= 8 => 10,
            >= 5 => 6,
            _ => importance is null ? null : 2
        };
    }

    /// <summary>
    /// An exact, case-insensitive match on the trimmed label wins. Otherwise a small set of verbs
    /// is mapped to known type names, and everything else, including blank, becomes Must Occur
    /// Before.
    /// </summary>
    private static int ResolveSceneDependencyTypeId(ImportLookupIds lookupIds, string? dependencyType)
    {
        var cleaned = Clean(dependencyType);
        if (cleaned.Length > 0 && lookupIds.SceneDependencyTypeIds.TryGetValue(cleaned, out var exact))
        {
            return exact;
        }

        // For example, "Foreshadows" becomes Reveal Setup, "Mirrors" becomes Emotional Setup, and
        // an unknown "Echoes" becomes Must Occur Before. If the mapped name has no row, the first
        // loaded type is used, and that throws when the table has no active rows.
        var mapped = cleaned.ToLowerInvariant() switch
        {
            "causes" or "requires" or "follows" or "blocks" => "Must Occur Before",
            "reveals" or "pays off" or "paysoff" or "foreshadows" => "Reveal Setup",
            "contradicts" => "Knowledge Dependency",
            "mirrors" => "Emotional Setup",
            _ => "Must Occur Before"
        };

        return lookupIds.SceneDependencyTypeIds.TryGetValue(mapped, out var fallback)
            ? fallback
            : lookupIds.SceneDependencyTypeIds.Values.First();
    }

    /// <summary>
    /// Decides IsHardDependency. A whole number is hard when it is 7 or more, so "8" is true and
    /// "6" is false. Otherwise only the words Hard, Strong, Required, High or Critical count,
    /// ignoring case. Blank or other text, such as "Medium", is false.
    /// </summary>
    private static bool ResolveSceneDependencyStrength(string? strength)
    {
        var cleaned = Clean(strength);
        if (cleaned.Length == 0)
        {
            return false;
        }

        if (int.TryParse(cleaned, out var numeric))
        {
            return numeric >= 7;
        }

        return cleaned.Equals("Hard", StringComparison.OrdinalIgnoreCase)
            || cleaned.Equals("Strong", StringComparison.OrdinalIgnoreCase)
            || cleaned.Equals("Required", StringComparison.OrdinalIgnoreCase)
            || cleaned.Equals("High", StringComparison.OrdinalIgnoreCase)
            || cleaned.Equals("Critical", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Exact kind name first, then "Object", then the first loaded kind.
    /// </summary>
    private static int ResolveAssetKindId(ImportLookupIds lookupIds, string? type)
    {
        if (!string.IsNullOrWhiteSpace(type) && lookupIds.AssetKindIds.TryGetValue(type.Trim(), out var exact))
        {
            return exact;
        }

        return lookupIds.AssetKindIds.TryGetValue("Object", out var fallback) ? fallback : lookupIds.AssetKindIds.Values.First();
    }

    /// <summary>
    /// Has no fallback: an unknown or blank state name gives null, so the state is left unset and
    /// the name stays only in the event title.
    /// </summary>
    private static int? ResolveAssetStateId(ImportLookupIds lookupIds, string? state)
    {
        if (!string.IsNullOrWhiteSpace(state) && lookupIds.AssetStateIds.TryGetValue(state.Trim(), out var exact))
        {
            return exact;
        }

        return null;
    }

    /// <summary>
    /// Exact event type first, then "Mentioned", then the first loaded type. Asset states call this
    /// with "State Changed".
    /// </summary>
    private static int ResolveAssetEventTypeId(ImportLookupIds lookupIds, string? eventType)
    {
        if (!string.IsNullOrWhiteSpace(eventType) && lookupIds.AssetEventTypeIds.TryGetValue(eventType.Trim(), out var exact))
        {
            return exact;
        }

        return lookupIds.AssetEventTypeIds.TryGetValue("Mentioned", out var fallback) ? fallback : lookupIds.AssetEventTypeIds.Values.First();
    }

    /// <summary>
    /// Exact match first, otherwise the record's fallback, which prefers "Has" and then the first
    /// loaded type.
    /// </summary>
    private static int ResolveAssetCustodyEventTypeId(ImportLookupIds lookupIds, string? eventType)
    {
        if (!string.IsNullOrWhiteSpace(eventType) && lookupIds.AssetCustodyEventTypeIds.TryGetValue(eventType.Trim(), out var exact))
        {
            return exact;
        }

        return lookupIds.AssetCustodyEventTypesFallback();
    }

    /// <summary>
    /// Exact role first, then "Holder", then the first loaded role. The import asks for "Has
    /// Custody", so Holder is used only when that row is missing.
    /// </summary>
    private static int ResolveCustodyRoleId(ImportLookupIds lookupIds, string? role)
    {
        if (!string.IsNullOrWhiteSpace(role) && lookupIds.CustodyRoleIds.TryGetValue(role.Trim(), out var exact))
        {
            return exact;
        }

        return lookupIds.CustodyRoleIds.TryGetValue("Holder", out var fallback) ? fallback : lookupIds.CustodyRoleIds.Values.First();
    }

    /// <summary>
    /// A missing importance becomes the midpoint 5, and values are pinned to 1–10, so 0 becomes 1
    /// and 15 becomes 10.
    /// </summary>
    private static int ClampImportance(int? importance)
    {
        return Math.Clamp(importance ?? 5, 1, 10);
    }

    /// <summary>
    /// Finds the imported scene for an event only when all three orders are present. Otherwise it
    /// sets sceneId to 0 and returns false, which matches the warning rule in
    /// GetUnresolvedWarnings.
    /// </summary>
    private static bool TryResolveThreadEventScene(
        IReadOnlyDictionary<string, int> sceneMap,
        ImportThreadEventDto threadEvent,
        out int sceneId)
    {
        if (threadEvent.BookOrder is not null && threadEvent.ChapterOrder is not null && threadEvent.SceneOrder is not null)
        {
            return sceneMap.TryGetValue(
                SceneKey(threadEvent.BookOrder.Value, threadEvent.ChapterOrder.Value, threadEvent.SceneOrder.Value),
                out sceneId);
        }

        sceneId = 0;
        return false;
    }

    /// <summary>
    /// Same lookup as for thread events, applied to an asset state's book, chapter and scene
    /// orders.
    /// </summary>
    private static bool TryResolveAssetStateScene(
        IReadOnlyDictionary<string, int> sceneMap,
        ImportAssetStateDto state,
        out int sceneId)
    {
        if (state.BookOrder is not null && state.ChapterOrder is not null && state.SceneOrder is not null)
        {
            return sceneMap.TryGetValue(
                SceneKey(state.BookOrder.Value, state.ChapterOrder.Value, state.SceneOrder.Value),
                out sceneId);
        }

        sceneId = 0;
        return false;
    }

    /// <summary>
    /// Same lookup, applied to an asset event's orders.
    /// </summary>
    private static bool TryResolveAssetEventScene(
        IReadOnlyDictionary<string, int> sceneMap,
        ImportAssetEventDto assetEvent,
        out int sceneId)
    {
        if (assetEvent.BookOrder is not null && assetEvent.ChapterOrder is not null && assetEvent.SceneOrder is not null)
        {
            return sceneMap.TryGetValue(
                SceneKey(assetEvent.BookOrder.Value, assetEvent.ChapterOrder.Value, assetEvent.SceneOrder.Value),
                out sceneId);
        }

        sceneId = 0;
        return false;
    }

    /// <summary>
    /// Also accepts a null reference, which a dependency end may be, and treats it as unresolved.
    /// </summary>
    private static bool TryResolveSceneReference(
        IReadOnlyDictionary<string, int> sceneMap,
        ImportSceneReferenceDto? reference,
        out int sceneId)
    {
        if (reference is not null && reference.BookOrder is not null && reference.ChapterOrder is not null && reference.SceneOrder is not null)
        {
            return sceneMap.TryGetValue(SceneKey(reference.BookOrder.Value, reference.ChapterOrder.Value, reference.SceneOrder.Value), out sceneId);
        }

        sceneId = 0;
        return false;
    }

    /// <summary>
    /// Book 2, chapter 5, scene 1 gives "2/5/1". Both sceneMap and the warning key set use this
    /// format, so the two must stay identical.
    /// </summary>
    private static string SceneKey(int bookOrder, int chapterOrder, int sceneOrder)
        => $"{bookOrder}/{chapterOrder}/{sceneOrder}";

    /// <summary>
    /// Used only in warning text. It prints a null reference as "(missing)" and each missing part
    /// as "?".
    /// </summary>
    private static string SceneReferenceKey(ImportSceneReferenceDto? reference)
    {
        if (reference is null)
        {
            return "(missing)";
        }

        return $"{reference.BookOrder?.ToString() ?? "?"}/{reference.ChapterOrder?.ToString() ?? "?"}/{reference.SceneOrder?.ToString() ?? "?"}";
    }

    /// <summary>
    /// Turns null into an empty string and trims it, so callers can test Length == 0 rather than
    /// checking for null.
    /// </summary>
    private static string Clean(string? value) => (value ?? string.Empty).Trim();

    /// <summary>
    /// Returns null for a blank value, so CombineText drops the line entirely instead of writing an
    /// empty label.
    /// </summary>
    private static string? MetadataLine(string label, string? value)
        => string.IsNullOrWhiteSpace(value) ? null : $"{label}: {value.Trim()}";

    /// <summary>
    /// Returns null instead of an empty string for blank input, which lets the event-title callers
    /// apply their "??" default. Text longer than maxLength is cut after trimming.
    /// </summary>
    private static string? Truncate(string? value, int maxLength)
    {
        var cleaned = Clean(value);
        return cleaned.Length == 0 ? null : cleaned[..Math.Min(cleaned.Length, maxLength)];
    }

    /// <summary>
    /// Trims the parts, drops blank ones, removes case-insensitive repeats (keeping the first), and
    /// joins the rest with a blank line between them. ("A", " a ", null, "B") gives "A", an empty
    /// line, then "B". It returns null when nothing is left.
    /// </summary>
    private static string? CombineText(params string?[] values)
    {
        var parts = values
            .Select(Clean)
            .Where(x => !string.IsNullOrWhiteSpace(x))
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .ToList();

        if (parts.Count == 0)
        {
            return null;
        }

        var sb = new System.Text.StringBuilder();
        foreach (var part in parts)
        {
            if (sb.Length > 0)
            {
                // Two AppendLine calls leave an empty line between parts, using the platform's
                // newline.
                sb.AppendLine().AppendLine();
            }

            sb.Append(part);
        }

        return sb.ToString();
    }

    /// <summary>
    /// The fallback is returned untrimmed, so callers that store the result wrap it in Clean.
    /// </summary>
    private static string DisplayName(string? displayName, string fallback)
        => string.IsNullOrWhiteSpace(displayName) ? fallback : displayName!;

    /// <summary>
    /// Every lookup ID the import needs, loaded once per import. All dictionaries are
    /// case-insensitive by name, because GetLookupIdsAsync builds them with OrdinalIgnoreCase.
    /// </summary>
    private sealed record ImportLookupIds(
        int RevisionStatusID,
        int TimeModeID,
        int TimeConfidenceID,
        IReadOnlyDictionary<string, int> LocationTypeIds,
        IReadOnlyDictionary<string, int> RoleTypeIds,
        IReadOnlyDictionary<string, int> PresenceTypeIds,
        IReadOnlyDictionary<string, int> PlotLineTypeIds,
        IReadOnlyDictionary<string, int> ThreadTypeIds,
        IReadOnlyDictionary<string, int> ThreadStatusIds,
        IReadOnlyDictionary<string, int> ThreadEventTypeIds,
        IReadOnlyDictionary<string, int> SceneDependencyTypeIds,
        IReadOnlyDictionary<string, int> AssetKindIds,
        IReadOnlyDictionary<string, int> AssetStateIds,
        IReadOnlyDictionary<string, int> AssetEventTypeIds,
        IReadOnlyDictionary<string, int> AssetCustodyEventTypeIds,
        IReadOnlyDictionary<string, int> CustodyRoleIds)
    {
        /// <summary>
        /// Prefers the "Has" custody event type and otherwise takes the first loaded type, which
        /// throws when there are none.
        /// </summary>
        public int AssetCustodyEventTypesFallback()
        {
            return AssetCustodyEventTypeIds.TryGetValue("Has", out var id)
                ? id
                : AssetCustodyEventTypeIds.Values.First();
        }
    }

    /// <summary>
    /// One pending scene-character row, holding the raw role and importance so the resolvers and
    /// the appearance notes can use them.
    /// </summary>
    private sealed record ImportAppearance(int CharacterId, string? RoleInScene, int? Importance, string? Notes);

    /// <summary>
    /// Dapper fills this by column name, which is why every lookup query aliases its ID column to
    /// LookupID and its name column to TypeName.
    /// </summary>
    private sealed class ImportLookupRow
    {
        public int LookupID { get; set; }
        public string TypeName { get; set; } = string.Empty;
    }

    /// <summary>
    /// Matches the thread-status query, whose name column is returned as StatusName rather than
    /// TypeName.
    /// </summary>
    private sealed class ImportStatusLookupRow
    {
        public int LookupID { get; set; }
        public string StatusName { get; set; } = string.Empty;
    }
}
