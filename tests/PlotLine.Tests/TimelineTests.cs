/*
 * Tests the project timeline. It covers scene order and lanes, the filters, settings, saved
 * presets, and the drop posts that move scenes or attach characters, asset events, dependencies
 * and location relationships. StoryAsync builds the same small story for each test and returns its
 * ids in a Story record. Shown reduces a rendered page to its scene-card titles in order, and most
 * assertions compare that list. DropAsync posts to a timeline action with the timeline page as the
 * form's source. Because each test builds its own project, filters are checked against that
 * project's four scenes only.
 */
using System.Net;
using System.Text.RegularExpressions;
using Dapper;

namespace PlotLine.Tests;

[Collection(nameof(PlotLineApp))]
public sealed class TimelineTests(PlotLineApp app)
{
    /// <summary>
    /// Two books: Ferry and Keeper in Arrival, Lamp in Storm, Wreck in the second book's Return.
    /// Each scene carries one thing that a filter can find: Ferry Mara's appearance and a purpose,
    /// Keeper an asset event, a warning and Mara as POV, Lamp a thread event, a dismissed warning
    /// and the Drafted status, Wreck its primary location.
    /// </summary>
    private sealed record Story(int ProjectId, int SecondBook, int[] Chapters, int[] Scenes, int Character, int[] Assets, int[] Locations, int PlotLine, int Thread);

    /// <summary>
    /// Builds the story described on the Story record and returns its ids. Scene order follows
    /// creation order: Ferry, Keeper, Lamp, Wreck.
    /// </summary>
    private async Task<Story> StoryAsync(HttpClient client)
    {
        var projectId = await app.CreateProjectAsync(client, PlotLineApp.Unique("Saga"), "Thriller");
        var firstBook = await app.CreateBookAsync(client, projectId, "Dawn");
        // The second book is given number 2 so that it sorts after Dawn.
        var secondBook = await app.CreateBookAsync(client, projectId, "Dusk", 2);
        // The chapters are Arrival and Storm in Dawn, then Return in the second book, in that
        // order.
        int[] chapters = [await app.CreateChapterAsync(client, firstBook, "Arrival"), await app.CreateChapterAsync(client, firstBook, "Storm"), await app.CreateChapterAsync(client, secondBook, "Return")];
        // The spreads join the three calls into one four-scene array, so Scenes[3] is Wreck in the
        // second book.
        int[] scenes = [.. await app.CreateScenesAsync(chapters[0], "Ferry", "Keeper"), .. await app.CreateScenesAsync(chapters[1], "Lamp"), .. await app.CreateScenesAsync(chapters[2], "Wreck")];
        var character = await app.CreateCharacterAsync(client, projectId, "Mara", "9");
        using var connection = app.Database();
        // One batch inserts two assets, two locations, a plot line and a thread, then reads every
        // id back as one column. The UNION ALL order gives positions 0–1 to assets, 2–3 to
        // locations, 4 to the plot line and 5 to the thread.
        var ids = (await connection.QueryAsync<int>(
            @"INSERT INTO dbo.StoryAssets (ProjectID, AssetName, AssetKindID) VALUES (@projectId, 'Key', 1), (@projectId, 'Chest', 1);
              INSERT INTO dbo.Locations (ProjectID, LocationName) VALUES (@projectId, 'Pier'), (@projectId, 'Tower');
              INSERT INTO dbo.PlotLines (ProjectID, PlotLineName, PlotLineTypeID) VALUES (@projectId, 'Mystery', 1);
              INSERT INTO dbo.PlotThreads (PlotLineID, ThreadTitle, ThreadTypeID, ThreadStatusID) VALUES (LAST_INSERT_ID(), 'Who lit it', 1, 1);
              SELECT StoryAssetID FROM dbo.StoryAssets WHERE ProjectID = @projectId
              UNION ALL SELECT LocationID FROM dbo.Locations WHERE ProjectID = @projectId
              UNION ALL SELECT PlotLineID FROM dbo.PlotLines WHERE ProjectID = @projectId
              UNION ALL SELECT t.PlotThreadID FROM dbo.PlotThreads t JOIN dbo.PlotLines l ON l.PlotLineID = t.PlotLineID WHERE l.ProjectID = @projectId",
            new { projectId })).ToArray();
        // The ranges exclude their end, so ids[0..2] gives the two asset ids and ids[2..4] gives
        // the two locations.
        var story = new Story(projectId, secondBook, chapters, scenes, character, ids[0..2], ids[2..4], ids[4], ids[5]);
        // Gives each scene the one feature a filter can find. Keeper gets an open warning and Lamp
        // a dismissed one, each with a key built from its scene id.
        await connection.ExecuteAsync(
            @"INSERT INTO dbo.SceneCharacters (SceneID, CharacterID, RoleInSceneTypeID) VALUES (@ferry, @character, 2);
              INSERT INTO dbo.ScenePurposes (SceneID, ScenePurposeTypeID) VALUES (@ferry, 1);
              INSERT INTO dbo.AssetEvents (StoryAssetID, SceneID, AssetEventTypeID, EventTitle) VALUES (@key, @keeper, 1, 'Key found');
              INSERT INTO dbo.ThreadEvents (PlotThreadID, SceneID, ThreadEventTypeID, EventTitle) VALUES (@thread, @lamp, 1, 'Lamp lit');
              INSERT INTO dbo.ContinuityWarnings (ProjectID, SceneID, WarningTypeID, WarningSeverityID, Source, EntityType, WarningKey, Message, IsDismissed)
              VALUES (@projectId, @keeper, 1, 1, 'Test', 'Scene', CONCAT('open-', @keeper), 'Open', 0),
                     (@projectId, @lamp, 2, 2, 'Test', 'Scene', CONCAT('dismissed-', @lamp), 'Dismissed', 1);
              UPDATE dbo.Scenes SET POVCharacterID = @character WHERE SceneID = @keeper;
              UPDATE dbo.Scenes SET RevisionStatusID = 3 WHERE SceneID = @lamp;
              UPDATE dbo.Scenes SET PrimaryLocationID = @pier WHERE SceneID = @wreck;",
            new { projectId, character, ferry = scenes[0], keeper = scenes[1], lamp = scenes[2], wreck = scenes[3], key = story.Assets[0], thread = story.Thread, pier = story.Locations[0] });
        return story;
    }

    /// <summary>
    /// The titles of the scene cards on a timeline page, in their order.
    /// </summary>
    private static List<string> Shown(string page) =>
        Regex.Matches(page, "class=\"scene-card[^\"]*\"[^>]*data-title=\"([^\"]+)\"").Select(x => x.Groups[1].Value).ToList();

    /// <summary>
    /// Posts to a timeline action with the timeline page as the form's source; the project id goes
    /// into that page's query string.
    /// </summary>
    private static Task<HttpResponseMessage> DropAsync(HttpClient client, int projectId, string action, Dictionary<string, string> fields) =>
        PlotLineApp.PostFormAsync(client, $"/Timeline?projectId={projectId}", $"/Timeline/{action}", fields);

    [Fact]
    public async Task TheTimelineShowsTheStoryInOrderWithItsLanesAndTheSelectedScene()
    {
        var client = app.Browser();
        var story = await StoryAsync(client);

        var page = await client.GetStringAsync($"/Timeline?projectId={story.ProjectId}&selectedSceneId={story.Scenes[1]}");

        // The scenes appear in book, chapter and scene order.
        Assert.Equal(["Ferry", "Keeper", "Lamp", "Wreck"], Shown(page));
        // Book 1 spans three columns because it holds three scenes.
        Assert.Contains("colspan=\"3\">Book 1: Dawn", page);
        Assert.Contains("Who lit it</a>: Lamp lit", page);
        Assert.Contains("<div>Key found</div>", page);
        Assert.Contains("<th colspan=\"5\">Major characters</th>", page);
        // Only Keeper's open warning is counted; Lamp's warning is dismissed.
        Assert.Contains("1 warning</a>", page);
        Assert.Contains("<h2>Selected scene: Keeper</h2>", page);
        // The selected scene's form carries ReturnToTimeline, so saving it leads back to the
        // timeline.
        Assert.Contains("name=\"ReturnToTimeline\" value=\"True\"", page);
        Assert.Contains("<option value=\"\">Not set</option>", page);
        // A missing project id is a bad request, while an unknown one is not found.
        Assert.Equal(HttpStatusCode.BadRequest, (await client.GetAsync("/Timeline")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync("/Timeline?projectId=999999")).StatusCode);
    }

    [Fact]
    public async Task EachFilterNarrowsTheScenesShown()
    {
        var client = app.Browser();
        var story = await StoryAsync(client);
        // Fetches the timeline with the extra query and reduces it to the titles shown.
        async Task<List<string>> With(string query) => Shown(await client.GetStringAsync($"/Timeline?projectId={story.ProjectId}&{query}"));

        Assert.Equal(["Wreck"], await With($"bookId={story.SecondBook}"));
        // Starting at Storm keeps every later scene, so the range runs on into the second book and
        // includes Wreck.
        Assert.Equal(["Lamp", "Wreck"], await With($"chapterFromId={story.Chapters[1]}"));
        // Ending at Arrival keeps only the two scenes of the first chapter.
        Assert.Equal(["Ferry", "Keeper"], await With($"chapterToId={story.Chapters[0]}"));
        // Both ends of a scene range are included.
        Assert.Equal(["Keeper", "Lamp"], await With($"sceneFromId={story.Scenes[1]}&sceneToId={story.Scenes[2]}"));
        // The plot line filter finds Lamp through the event on the line's thread.
        Assert.Equal(["Lamp"], await With($"plotLineId={story.PlotLine}"));
        Assert.Equal(["Lamp"], await With($"plotThreadId={story.Thread}"));
        Assert.Equal(["Keeper"], await With($"storyAssetId={story.Assets[0]}"));
        Assert.Equal(["Ferry"], await With($"characterId={story.Character}"));
        Assert.Equal(["Wreck"], await With($"locationId={story.Locations[0]}"));
        // Both warning filters ignore the dismissed warning on Lamp.
        Assert.Equal(["Keeper"], await With("warningSeverityId=1"));
        Assert.Equal(["Keeper"], await With("warningTypeId=1"));
        Assert.Equal(["Keeper"], await With("showWarningsOnly=true"));
        // Lamp joins only once dismissed warnings are included.
        Assert.Equal(["Keeper", "Lamp"], await With("showWarningsOnly=true&includeDismissedWarnings=true"));
        Assert.Equal(["Lamp"], await With("revisionStatusId=3"));
        Assert.Equal(["Ferry"], await With("scenePurposeTypeId=1"));
        Assert.Equal(["Keeper"], await With($"povCharacterId={story.Character}"));
        // A character focus finds the scene the character appears in, Ferry, while the POV filter
        // above finds Keeper.
        Assert.Equal(["Ferry"], await With($"focusType=Character&focusId={story.Character}"));
    }

    [Fact]
    public async Task SettingsChooseTheLanesAndMetricShapeNeedsAMetric()
    {
        var client = app.Browser();
        var story = await StoryAsync(client);
        // The anonymous property ProjectId supplies the @ProjectId parameter.
        var tension = await app.QueryIdAsync("SELECT MetricTypeID FROM dbo.SceneMetricTypes WHERE ProjectID = @ProjectId AND MetricName = 'Tension'", new { story.ProjectId });
        var form = $"/Timeline/Settings?projectId={story.ProjectId}";
        // Metric Shape is switched on, but no metric is selected yet.
        var fields = new Dictionary<string, string> { ["ProjectID"] = story.ProjectId.ToString(), ["ShowSceneCards"] = "true", ["ShowMetricShape"] = "true" };

        var refused = await PlotLineApp.PostFormAsync(client, form, "/Timeline/Settings", fields);
        // The refused form is rendered again with its message instead of redirecting.
        Assert.Contains("Select at least one metric or disable Metric Shape.", await refused.Content.ReadAsStringAsync());

        fields["SelectedMetricTypeIDs"] = tension.ToString();
        // With one metric selected, the same form is accepted and redirects.
        Assert.Equal(HttpStatusCode.Redirect, (await PlotLineApp.PostFormAsync(client, form, "/Timeline/Settings", fields)).StatusCode);
        Assert.Contains("Timeline settings saved.", await client.GetStringAsync(form));
        var page = await client.GetStringAsync($"/Timeline?projectId={story.ProjectId}");
        // The chosen metric becomes a column that shows its range of 1 to 10.
        Assert.Contains("<th>Tension (1–10)</th>", page);
        // Lanes left out of the posted form are switched off, so the character and thread lanes
        // disappear.
        Assert.DoesNotContain("Major characters", page);
        Assert.DoesNotContain("Lamp lit", page);
    }

    [Fact]
    public async Task APresetKeepsItsFilterUntilItIsDeleted()
    {
        var client = app.Browser();
        var story = await StoryAsync(client);

        // Fields prefixed with Filter. go into the preset's filter, here narrowing to the story's
        // character.
        await DropAsync(client, story.ProjectId, "SavePreset", new()
        {
            ["ProjectID"] = story.ProjectId.ToString(),
            ["PresetName"] = "Mara's scenes",
            ["VisibilityJson"] = "{}",
            ["Filter.ProjectID"] = story.ProjectId.ToString(),
            ["Filter.CharacterID"] = story.Character.ToString()
        });
        // The project has just this one preset, so its id is read without a name.
        var presetId = await app.QueryIdAsync("SELECT TimelineViewPresetID FROM dbo.TimelineViewPresets WHERE ProjectID = @ProjectId", new { story.ProjectId });
        // The apostrophe in the preset name is HTML-encoded as &#x27; in the link.
        Assert.Contains("Mara&#x27;s scenes</a>", await client.GetStringAsync($"/Timeline?projectId={story.ProjectId}"));

        // Loading a preset redirects to a timeline URL that carries the saved filter.
        var loaded = await client.GetAsync($"/Timeline/LoadPreset/{presetId}");
        // With the character filter applied, only Ferry is shown.
        Assert.Equal(["Ferry"], Shown(await client.GetStringAsync(loaded.Headers.Location!.OriginalString)));

        // The delete takes an empty form, and the project id travels in the action's query.
        await DropAsync(client, story.ProjectId, $"DeletePreset/{presetId}?projectId={story.ProjectId}", []);
        Assert.DoesNotContain("Mara&#x27;s scenes", await client.GetStringAsync($"/Timeline?projectId={story.ProjectId}"));
        // Once deleted, the preset can no longer be loaded.
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync($"/Timeline/LoadPreset/{presetId}")).StatusCode);
    }

    [Fact]
    public async Task ADroppedSceneLandsWhereItWasDroppedAndItsChapterIsRenumbered()
    {
        var client = app.Browser();
        var story = await StoryAsync(client);
        // Builds a move form. A missing anchor or target chapter is sent as an empty string.
        Dictionary<string, string> Move(int sceneId, string position, int? anchor = null, int? chapter = null) => new()
        {
            ["ProjectID"] = story.ProjectId.ToString(),
            ["SceneID"] = sceneId.ToString(),
            ["AnchorSceneID"] = anchor?.ToString() ?? "",
            ["TargetChapterID"] = chapter?.ToString() ?? "",
            ["Position"] = position
        };

        // Moves Wreck, from the second book, in front of Keeper in Arrival.
        await DropAsync(client, story.ProjectId, "DropMoveScene", Move(story.Scenes[3], "Before", anchor: story.Scenes[1]));
        var page = await client.GetStringAsync($"/Timeline?projectId={story.ProjectId}");
        Assert.Contains("Scene moved. Validation found", page);
        // Wreck now sits between Ferry and Keeper.
        Assert.Equal(["Ferry", "Wreck", "Keeper", "Lamp"], Shown(page));
        // Arrival is renumbered, so Wreck becomes its second scene.
        Assert.Contains(">Scene 2: Wreck</a>", page);

        // No position and no anchor, only a target chapter: Ferry moves into Storm.
        await DropAsync(client, story.ProjectId, "DropMoveScene", Move(story.Scenes[0], "", chapter: story.Chapters[1]));
        // Ferry lands ahead of Lamp, at the start of Storm, and Arrival now begins with Wreck.
        Assert.Equal(["Wreck", "Keeper", "Ferry", "Lamp"], Shown(await client.GetStringAsync($"/Timeline?projectId={story.ProjectId}")));

        // A drop on a scene that does not exist moves nothing and says nothing.
        await DropAsync(client, story.ProjectId, "DropMoveScene", Move(story.Scenes[2], "After", anchor: 0));
        page = await client.GetStringAsync($"/Timeline?projectId={story.ProjectId}");
        Assert.Equal(["Wreck", "Keeper", "Ferry", "Lamp"], Shown(page));
        Assert.DoesNotContain("Scene moved.", page);
    }

    [Fact]
    public async Task DroppedCharactersAssetsAndLocationsAreSavedAndRejectionsShowTheirMessage()
    {
        var client = app.Browser();
        var story = await StoryAsync(client);
        // These fields are added to every drop so that the response redirects back to this
        // project's timeline.
        var back = new Dictionary<string, string> { ["ReturnProjectID"] = story.ProjectId.ToString() };
        async Task<string> Drop(string action, Dictionary<string, string> fields)
        {
            // Merges the drop's fields with the return fields into one dictionary; a key present
            // in both would make the constructor throw.
            var response = await DropAsync(client, story.ProjectId, action, new(fields.Concat(back)));
            // Follows the redirect so the returned page's message can be checked.
            return await client.GetStringAsync(response.Headers.Location!.OriginalString);
        }

        var role = await app.LookupIdAsync("CharacterRoleInSceneTypes", "CharacterRoleInSceneTypeID", "TypeName", "POV Character");
        Assert.Contains("Character added to scene.", await Drop("DropCharacter", new() { ["SceneID"] = story.Scenes[2].ToString(), ["CharacterID"] = story.Character.ToString(), ["RoleInSceneTypeID"] = role.ToString() }));
        // A second drop of the same character on the same scene, this time with no role, is turned
        // away as a duplicate.
        Assert.Contains("That character is already in this scene.", await Drop("DropCharacter", new() { ["SceneID"] = story.Scenes[2].ToString(), ["CharacterID"] = story.Character.ToString() }));

        var eventType = await app.LookupIdAsync("AssetEventTypes", "AssetEventTypeID", "TypeName", "Mentioned");
        Assert.Contains("Asset event added to scene.", await Drop("DropAssetEvent", new() { ["SceneID"] = story.Scenes[3].ToString(), ["StoryAssetID"] = story.Assets[1].ToString(), ["AssetEventTypeID"] = eventType.ToString(), ["EventTitle"] = "Chest washed up" }));
        // A dependency from the Key to the Chest is saved.
        Assert.Contains("Asset dependency saved.", await Drop("DropAssetDependency", new() { ["SourceAssetID"] = story.Assets[0].ToString(), ["TargetAssetID"] = story.Assets[1].ToString() }));
        // A dependency from an asset to itself is refused, and its message is shown.
        Assert.Contains("Asset dependency not saved", await Drop("DropAssetDependency", new() { ["SourceAssetID"] = story.Assets[0].ToString(), ["TargetAssetID"] = story.Assets[0].ToString() }));

        // The location drop expects ProjectID rather than ReturnProjectID, so the return fields
        // are replaced.
        back = new() { ["ProjectID"] = story.ProjectId.ToString() };
        // MIN picks any existing relationship type, so no type name needs to be known.
        var relationshipType = await app.QueryIdAsync("SELECT MIN(LocationRelationshipTypeID) FROM dbo.LocationRelationshipTypes");
        Assert.Contains("Location relationship saved.", await Drop("DropLocationRelationship", new() { ["FromLocationID"] = story.Locations[0].ToString(), ["ToLocationID"] = story.Locations[1].ToString(), ["LocationRelationshipTypeID"] = relationshipType.ToString(), ["CanSeeMovement"] = "true" }));

        using var connection = app.Database();
        // The role from the first drop stays in place after the rejected duplicate.
        Assert.Equal(role, await connection.ExecuteScalarAsync<int>("SELECT RoleInSceneTypeID FROM dbo.SceneCharacters WHERE SceneID = @lamp", new { lamp = story.Scenes[2] }));
        Assert.Equal("Chest washed up", await connection.ExecuteScalarAsync<string>("SELECT EventTitle FROM dbo.AssetEvents WHERE SceneID = @wreck", new { wreck = story.Scenes[3] }));
        // Only the Key-to-Chest dependency was stored; the self-dependency added no row.
        Assert.Equal(1, await connection.ExecuteScalarAsync<int>("SELECT COUNT(*) FROM dbo.AssetDependencies WHERE SourceAssetID = @key", new { key = story.Assets[0] }));
        // The ticked CanSeeMovement box is saved as true.
        Assert.True(await connection.ExecuteScalarAsync<bool>("SELECT CanSeeMovement FROM dbo.LocationRelationships WHERE FromLocationID = @pier", new { pier = story.Locations[0] }));
    }

    [Fact]
    public async Task SavingTheSelectedScenesFormReturnsToTheTimeline()
    {
        var client = app.Browser();
        var story = await StoryAsync(client);
        // The timeline URL with Ferry selected serves both as the form's source and as the
        // expected redirect.
        var page = $"/Timeline?projectId={story.ProjectId}&selectedSceneId={story.Scenes[0]}";

        // Saves the selected scene under a new title, with ReturnToTimeline set so the save
        // returns to the timeline.
        var response = await PlotLineApp.PostFormAsync(client, page, "/Scenes/Save", new Dictionary<string, string>
        {
            ["SceneID"] = story.Scenes[0].ToString(),
            ["ChapterID"] = story.Chapters[0].ToString(),
            ["SceneNumber"] = "1",
            ["SceneTitle"] = "Crossing",
            ["TimeModeID"] = "1",
            ["TimeConfidenceID"] = "1",
            ["RevisionStatusID"] = "1",
            ["ReturnProjectID"] = story.ProjectId.ToString(),
            ["ReturnToTimeline"] = "true"
        });

        // The redirect keeps both the project and the selected scene.
        Assert.Equal($"/Timeline?projectId={story.ProjectId}&selectedSceneId={story.Scenes[0]}", response.Headers.Location!.OriginalString);
        // The selected-scene heading shows the new title, Crossing.
        Assert.Contains("<h2>Selected scene: Crossing</h2>", await client.GetStringAsync(page));
    }
}
