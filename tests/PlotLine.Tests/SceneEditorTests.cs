/*
 * Drives the scene editor end to end over HTTP. Each test builds a fresh project, chapter and
 * scene through the shared PlotLineApp fixture, posts one of the editor's forms, then reads the
 * editor page and database rows back. Form posts go through PostAsync, which stamps the scene id
 * into the fields and requires the redirect back to /Scenes/Edit/{id}. SQL helpers seed or look up
 * rows the forms can't reach, such as assets, locations and dependencies. Queries filter on the
 * new scene, project or a row made in the same test, so tests sharing the collection don't read
 * each other's rows.
 */
using System.Net;
using Dapper;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;

namespace PlotLine.Tests;

[Collection(nameof(PlotLineApp))]
public sealed class SceneEditorTests(PlotLineApp app)
{
    /// <summary>
    /// Each call makes a new project and chapter with one scene in it, so a test starts from an
    /// empty editor. The optional fields go to CreateSceneAsync for extra scene values, and the
    /// book id from the chapter helper is discarded.
    /// </summary>
    private async Task<(HttpClient Client, int ProjectId, int SceneId)> NewSceneAsync(IDictionary<string, string>? fields = null)
    {
        var client = app.Browser();
        var (projectId, _, chapterId) = await app.CreateChapterInNewProjectAsync(client);
        return (client, projectId, await app.CreateSceneAsync(client, chapterId, "The harbour", fields));
    }

    /// <summary>
    /// Posts one of the editor's forms for the scene and checks that it returns to the editor.
    /// </summary>
    private static async Task PostAsync(HttpClient client, int sceneId, string action, Dictionary<string, object> fields)
    {
        // This overwrites any SceneID already present and changes the caller's dictionary, which
        // is not copied first. Every value is turned into a string with ToString, so no value may
        // be null, and ints such as ids post as their digits. Location uses the null-forgiving
        // operator, so a response with no redirect throws NullReferenceException instead of
        // failing the Equal.
        fields["SceneID"] = sceneId;
        var response = await PlotLineApp.PostSceneFormAsync(client, action, fields.ToDictionary(x => x.Key, x => x.Value.ToString()!));
        Assert.Equal($"/Scenes/Edit/{sceneId}", response.Headers.Location!.OriginalString);
    }

    /// <summary>
    /// GetStringAsync throws HttpRequestException on a non-success status, so an editor that fails
    /// to load fails the test here.
    /// </summary>
    private static Task<string> EditorAsync(HttpClient client, int sceneId) => client.GetStringAsync($"/Scenes/Edit/{sceneId}");

    private Task<int> IdAsync(string sql, object? parameters = null) => app.QueryIdAsync(sql, parameters);

    /// <summary>
    /// Finds a lookup row by name and returns its id as a string, ready for a form field. The id
    /// column is the table name with trailing s characters trimmed, plus ID: ThreadEventTypes gives
    /// ThreadEventTypeID. The name column is StateName for the three state tables, RoleName for
    /// CustodyRoles and TypeName otherwise, so SceneNoteTypes is searched by TypeName. TrimEnd
    /// removes every trailing s, so a name ending in ss would lose both.
    /// </summary>
    private async Task<string> LookupAsync(string table, string name) =>
        (await app.LookupIdAsync(table, table.TrimEnd('s') + "ID", table is "AssetStates" or "KnowledgeStates" or "RelationshipStates" ? "StateName" : table == "CustodyRoles" ? "RoleName" : "TypeName", name)).ToString();

    /// <summary>
    /// Inserts an asset straight into the database with AssetKindID 1 and returns the new
    /// StoryAssetID from the RETURNING clause. It sets no state or location.
    /// </summary>
    private Task<int> AssetAsync(int projectId, string name) =>
        IdAsync("INSERT INTO dbo.StoryAssets (ProjectID, AssetName, AssetKindID) VALUES (@projectId, @name, 1) RETURNING StoryAssetID", new { projectId, name });

    /// <summary>
    /// The first post names an existing thread. The second sends an empty PlotThreadID with
    /// NewThreadTitle, so the server must create that thread. Both events use the PlotLineID read
    /// back from the first thread's row.
    /// </summary>
    [Fact]
    public async Task AThreadEventTiesTheSceneToAThreadOrToANewOneAndCanBeRemoved()
    {
        var (client, projectId, sceneId) = await NewSceneAsync();
        var threadId = await app.CreatePlotThreadAsync(projectId, "Who cut the rope");
        var plotLineId = await IdAsync("SELECT PlotLineID FROM dbo.PlotThreads WHERE PlotThreadID = @threadId", new { threadId });

        await PostAsync(client, sceneId, "AddThreadEvent", new() { ["PlotThreadID"] = threadId, ["PlotLineID"] = plotLineId, ["EventTypeID"] = await LookupAsync("ThreadEventTypes", "Question Raised"), ["EventTitle"] = "A frayed end" });
        // With an empty EventTitle, the editor shows the event type's name in its place followed
        // by the description, as the second assertion below expects.
        await PostAsync(client, sceneId, "AddThreadEvent", new() { ["PlotThreadID"] = "", ["NewThreadTitle"] = "The missing log", ["PlotLineID"] = plotLineId, ["EventTypeID"] = await LookupAsync("ThreadEventTypes", "Clue Planted"), ["EventTitle"] = "", ["EventDescription"] = "A torn page" });

        var page = await EditorAsync(client, sceneId);
        Assert.Contains("<strong>Who cut the rope</strong>: A frayed end", page);
        Assert.Contains("<strong>The missing log</strong>: Clue Planted A torn page", page);
        using var connection = app.Database();

        // Each event is deleted through the form rather than SQL, so the delete action is
        // exercised once for every row. The query runs once, before the first delete.
        foreach (var id in await connection.QueryAsync<int>("SELECT ThreadEventID FROM dbo.ThreadEvents WHERE SceneID = @sceneId", new { sceneId }))
        {
            await PostAsync(client, sceneId, "DeleteThreadEvent", new() { ["id"] = id });
        }

        // The empty-list message appears only once every thread event of the scene is gone.
        Assert.Contains("No thread events in this scene.", await EditorAsync(client, sceneId));
    }

    /// <summary>
    /// The key is created by the event itself, while the chest's dependency on it is written in SQL
    /// with Lost as the blocking state. The warning therefore depends on the key's state at this
    /// scene, not on its stored state.
    /// </summary>
    [Fact]
    public async Task AnAssetEventNamesANewAssetAndADependencyOnAnAssetInItsBlockingStateIsReported()
    {
        var (client, projectId, sceneId) = await NewSceneAsync();
        var (hidden, lost) = (await LookupAsync("AssetStates", "Hidden"), await LookupAsync("AssetStates", "Lost"));

        // An empty StoryAssetID with NewAssetName makes the server create the asset in the posted
        // ProjectID, and this event moves it from Hidden to Lost.
        await PostAsync(client, sceneId, "AddAssetEvent", new() { ["ProjectID"] = projectId, ["StoryAssetID"] = "", ["NewAssetName"] = "Brass key", ["NewAssetKindID"] = "1", ["AssetEventTypeID"] = await LookupAsync("AssetEventTypes", "State Changed"), ["EventTitle"] = "Dropped overboard", ["FromStateID"] = hidden, ["ToStateID"] = lost });
        // The query filters on CurrentStateID = Hidden, so it finds the key only while its stored
        // state is still Hidden. The Lost state lives in the event at this scene, not on the asset
        // row.
        var keyId = await IdAsync("SELECT StoryAssetID FROM dbo.StoryAssets WHERE ProjectID = @projectId AND AssetName = 'Brass key' AND CurrentStateID = @hidden", new { projectId, hidden });
        var chestId = await AssetAsync(projectId, "Sea chest");
        // The row says the chest depends on the key and is blocked while the key is Lost. IdAsync
        // is used here only to run the insert through its RETURNING id.
        await IdAsync("INSERT INTO dbo.AssetDependencies (SourceAssetID, TargetAssetID, AssetDependencyTypeID, TargetBlockedStateID) VALUES (@keyId, @chestId, 1, @lost) RETURNING AssetDependencyID", new { keyId, chestId, lost });
        // This event names an existing asset and records no change of state, so it posts no
        // ProjectID or state fields. It puts the chest among this scene's asset events.
        await PostAsync(client, sceneId, "AddAssetEvent", new() { ["StoryAssetID"] = chestId, ["AssetEventTypeID"] = await LookupAsync("AssetEventTypes", "Used"), ["EventTitle"] = "Forced open" });

        var page = await EditorAsync(client, sceneId);
        Assert.Contains("<strong>Brass key</strong>: Dropped overboard", page);
        Assert.Contains("(Hidden to Lost)", page);
        // The key's state at this scene comes from the first event's ToStateID, and Hidden to Lost
        // gives Lost, which matches the dependency's TargetBlockedStateID.
        Assert.Contains("<li>Sea chest depends on Brass key (Requires), which is Lost at this scene.</li>", page);

        // Without its state change the key is in its own state, Hidden, which blocks nothing.
        var keyEventId = await IdAsync("SELECT AssetEventID FROM dbo.AssetEvents WHERE StoryAssetID = @keyId", new { keyId });
        await PostAsync(client, sceneId, "DeleteAssetEvent", new() { ["id"] = keyEventId });
        page = await EditorAsync(client, sceneId);
        Assert.DoesNotContain("Dropped overboard", page);
        // The check matches any dependency warning, which is enough because the scene has no other
        // dependency.
        Assert.DoesNotContain("depends on", page);
    }

    /// <summary>
    /// One posted character id and a comma-separated list of other holders' names become one
    /// custodian per entry. Each entry is shown with the single posted role, the character first
    /// and then the names as written.
    /// </summary>
    [Fact]
    public async Task ACustodyChangeNamesCharactersAndOtherHoldersAndCanBeRemoved()
    {
        var (client, projectId, sceneId) = await NewSceneAsync();
        var characterId = await app.CreateCharacterAsync(client, projectId, "Mara Quill");
        var assetId = await AssetAsync(projectId, "Lantern");

        await PostAsync(client, sceneId, "AddAssetCustodyEvent", new()
        {
            ["StoryAssetID"] = assetId,
            ["AssetCustodyEventTypeID"] = await LookupAsync("AssetCustodyEventTypes", "Receives"),
            ["CustodyRoleID"] = await LookupAsync("CustodyRoles", "Holder"),
            ["CustodianCharacterIds"] = characterId,
            ["CustodianNames"] = "Harbour guard, Crane",
            ["Description"] = "Handed over at dusk"
        });

        // The names string is split at commas and trimmed, so each name appears once with the
        // Holder role and no leading space.
        Assert.Contains("<strong>Lantern</strong> (Receives): Mara Quill (Holder), Harbour guard (Holder), Crane (Holder) Handed over at dusk", await EditorAsync(client, sceneId));
        // The custody row is found by scene, which is unique because the scene has only this one
        // change.
        await PostAsync(client, sceneId, "DeleteAssetCustodyEvent", new() { ["id"] = await IdAsync("SELECT AssetCustodyEventID FROM dbo.AssetCustodyEvents WHERE SceneID = @sceneId", new { sceneId }) });
        Assert.Contains("No custody changes in this scene.", await EditorAsync(client, sceneId));
    }

    /// <summary>
    /// Builds a small location tree: Lamp room sits inside Lighthouse, Quay is joined to Lighthouse
    /// by a relationship row, and Market has no link. Only a placement at Market therefore counts
    /// as away from the scene's Lighthouse.
    /// </summary>
    [Fact]
    public async Task AnAssetPlacedAwayFromTheScenesPlaceIsReportedAndCanMoveTheAsset()
    {
        var client = app.Browser();
        var (projectId, _, chapterId) = await app.CreateChapterInNewProjectAsync(client);
        // A local helper that inserts a location in this test's project and returns its id; a null
        // parentId leaves the location at the top level.
        async Task<int> LocationAsync(string name, int? parentId = null) =>
            await IdAsync("INSERT INTO dbo.Locations (ProjectID, LocationName, ParentLocationID) VALUES (@projectId, @name, @parentId) RETURNING LocationID", new { projectId, name, parentId });
        var lighthouse = await LocationAsync("Lighthouse");
        var (lampRoom, quay, market) = (await LocationAsync("Lamp room", lighthouse), await LocationAsync("Quay"), await LocationAsync("Market"));
        // The relationship runs from Quay to Lighthouse. Quay is not reported below, so a
        // relationship in this direction is enough to count a place as related to the scene's
        // location.
        await IdAsync("INSERT INTO dbo.LocationRelationships (FromLocationID, ToLocationID, LocationRelationshipTypeID) VALUES (@quay, @lighthouse, 1) RETURNING LocationRelationshipID", new { quay, lighthouse });
        // The scene is made here instead of through NewSceneAsync because it needs
        // PrimaryLocationID set to Lighthouse at creation.
        var sceneId = await app.CreateSceneAsync(client, chapterId, "The harbour", new Dictionary<string, string> { ["PrimaryLocationID"] = lighthouse.ToString() });
        var assetId = await AssetAsync(projectId, "Lantern");

        // Only this placement sets UpdateCurrentLocation, so it alone should move the asset's
        // stored location.
        await PostAsync(client, sceneId, "AddSceneAssetLocation", new() { ["StoryAssetID"] = assetId, ["LocationID"] = lampRoom, ["UpdateCurrentLocation"] = "true" });
        foreach (var place in new[] { quay, market })
        {
            await PostAsync(client, sceneId, "AddSceneAssetLocation", new() { ["StoryAssetID"] = assetId, ["LocationID"] = place, ["UpdateCurrentLocation"] = "false", ["Description"] = "Seen briefly" });
        }

        var page = await EditorAsync(client, sceneId);
        Assert.Contains("<strong>Lantern</strong> at Lamp room", page);
        Assert.Contains("<li>Lantern is placed at Market, which is not Lighthouse, inside it or related to it.</li>", page);
        Assert.DoesNotContain("placed at Quay", page);
        // The asset stays at Lamp room although Quay and Market were posted after it, because both
        // posts had UpdateCurrentLocation false.
        Assert.Equal(lampRoom, await IdAsync("SELECT CurrentLocationID FROM dbo.StoryAssets WHERE StoryAssetID = @assetId", new { assetId }));

        // The placement is found by LocationID alone, and Market was created in this test, so only
        // the row posted for it matches.
        await PostAsync(client, sceneId, "DeleteSceneAssetLocation", new() { ["id"] = await IdAsync("SELECT SceneAssetLocationID FROM dbo.SceneAssetLocations WHERE LocationID = @market", new { market }) });
        Assert.DoesNotContain("placed at Market", await EditorAsync(client, sceneId));
    }

    /// <summary>
    /// Saves the scene's workflow fields and checks that each comes back in the editor's form. A
    /// new scene starts with the Planned status selected.
    /// </summary>
    [Fact]
    public async Task TheWorkflowUpdateShowsInTheEditor()
    {
        var (client, _, sceneId) = await NewSceneAsync();
        Assert.Contains("<option selected=\"selected\" value=\"Planned\">", await EditorAsync(client, sceneId));

        await PostAsync(client, sceneId, "SaveWorkflow", new()
        {
            ["DraftStatus"] = "Drafting", ["EstimatedWordCount"] = "2500", ["ActualWordCount"] = "1200", ["DraftedDate"] = "2024-05-01",
            ["ReadyForRevision"] = "true", ["IsBlocked"] = "true", ["BlockedReason"] = "Waiting on tide tables", ["Priority"] = "2"
        });

        var page = await EditorAsync(client, sceneId);
        Assert.Contains("<option selected=\"selected\" value=\"Drafting\">", page);
        Assert.Contains("name=\"EstimatedWordCount\" value=\"2500\"", page);
        // The date comes back in the same year-month-day form it was posted in.
        Assert.Contains("name=\"DraftedDate\" value=\"2024-05-01\"", page);
        // A true checkbox renders with checked, which is how the editor shows IsBlocked after the
        // save.
        Assert.Contains("name=\"IsBlocked\" value=\"true\" checked=\"checked\"", page);
        Assert.Contains("value=\"Waiting on tide tables\"", page);
    }

    /// <summary>
    /// SceneNoteID 0 adds a new note and any other value edits that note. A note whose text is only
    /// spaces is refused and leaves the saved notes as they were.
    /// </summary>
    [Fact]
    public async Task NotesAreAddedEditedAndDeletedAndABlankNoteIsRefused()
    {
        var (client, _, sceneId) = await NewSceneAsync();
        var idea = await LookupAsync("SceneNoteTypes", "Idea");
        await PostAsync(client, sceneId, "SaveNote", new() { ["SceneNoteID"] = "0", ["SceneNoteTypeID"] = idea, ["NoteTitle"] = "Lamp", ["NoteText"] = "The lamp flickers", ["IsPinned"] = "true" });
        await PostAsync(client, sceneId, "SaveNote", new() { ["SceneNoteID"] = "0", ["SceneNoteTypeID"] = idea, ["NoteText"] = "Check the tides" });
        using var connection = app.Database();
        // The test takes MIN as the first note added, the titled one, and MAX as the second,
        // untitled one.
        var (first, second) = await connection.QuerySingleAsync<(int, int)>("SELECT MIN(SceneNoteID), MAX(SceneNoteID) FROM dbo.SceneNotes WHERE SceneID = @sceneId", new { sceneId });

        // The edit posts the second note's id, replaces its text and marks it resolved, with no
        // title.
        await PostAsync(client, sceneId, "SaveNote", new() { ["SceneNoteID"] = second, ["SceneNoteTypeID"] = idea, ["NoteText"] = "Tides checked", ["IsResolved"] = "true" });
        await PostAsync(client, sceneId, "DeleteNote", new() { ["id"] = first });
        // Two spaces count as blank. The post still redirects to the editor, which then shows the
        // refusal message.
        await PostAsync(client, sceneId, "SaveNote", new() { ["SceneNoteID"] = "0", ["SceneNoteTypeID"] = idea, ["NoteText"] = "  " });

        var page = await EditorAsync(client, sceneId);
        Assert.Contains("Enter note text before saving.", page);
        Assert.Contains("<textarea name=\"NoteText\">Tides checked</textarea>", page);
        Assert.Contains("name=\"IsResolved\" value=\"true\" checked=\"checked\"", page);
        Assert.DoesNotContain("The lamp flickers", page);
        // Only the edited note is left, because the first was deleted and the blank one was never
        // saved.
        Assert.Equal(1, await IdAsync("SELECT COUNT(*) FROM dbo.SceneNotes WHERE SceneID = @sceneId", new { sceneId }));
    }

    /// <summary>
    /// SceneChecklistItemID 0 adds an item. Posting the saved id with IsCompleted updates that same
    /// row instead of adding another.
    /// </summary>
    [Fact]
    public async Task AChecklistItemIsAddedTickedAndDeleted()
    {
        var (client, _, sceneId) = await NewSceneAsync();
        await PostAsync(client, sceneId, "SaveChecklistItem", new() { ["SceneChecklistItemID"] = "0", ["ItemText"] = "Plant the clue" });
        // The scene has just one item, so this lookup by scene finds it.
        var itemId = await IdAsync("SELECT SceneChecklistItemID FROM dbo.SceneChecklistItems WHERE SceneID = @sceneId", new { sceneId });

        await PostAsync(client, sceneId, "SaveChecklistItem", new() { ["SceneChecklistItemID"] = itemId, ["ItemText"] = "Plant the clue", ["IsCompleted"] = "true" });
        // The expected text spans the Done checkbox and the item's text input, including the
        // newline and indent between them. This ties the ticked box to this item's own form.
        Assert.Contains("name=\"IsCompleted\" value=\"true\" checked=\"checked\" /> Done</label>\n    <label>Item <input name=\"ItemText\" value=\"Plant the clue\" />", await EditorAsync(client, sceneId));

        await PostAsync(client, sceneId, "DeleteChecklistItem", new() { ["id"] = itemId });
        Assert.DoesNotContain("value=\"Plant the clue\"", await EditorAsync(client, sceneId));
    }

    /// <summary>
    /// Uploads go through a hand-built multipart form rather than PostAsync. The test checks the
    /// size limit, the need for a file or a link, where files are stored, how HTML uploads are
    /// served, and that a delete removes only the row's own file.
    /// </summary>
    [Fact]
    public async Task AFileOrLinkIsAttachedAndDeletingTheFileAttachmentRemovesTheFile()
    {
        var (client, _, sceneId) = await NewSceneAsync();
        // Posts the attachment form as multipart data with a fresh antiforgery token. The file is
        // optional and the link defaults to empty, so a call with neither exercises the refusal.
        async Task<HttpResponseMessage> AttachAsync(string title, byte[]? file, string link = "", string fileName = "tide chart.txt")
        {
            // The editor page is fetched again before every post, and the regex takes the value
            // attribute of its hidden __RequestVerificationToken input.
            var page = await EditorAsync(client, sceneId);
            var token = System.Text.RegularExpressions.Regex.Match(page, "name=\"__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)\"").Groups[1].Value;
            var form = new MultipartFormDataContent
            {
                { new StringContent(token), "__RequestVerificationToken" }, { new StringContent(sceneId.ToString()), "SceneID" },
                { new StringContent("1"), "SceneAttachmentTypeID" }, { new StringContent(title), "Title" }, { new StringContent(link), "ExternalUrl" }
            };
            // The file part is added only when bytes are given, so link-only and empty posts carry
            // no UploadedFile part.
            if (file is not null)
            {
                form.Add(new ByteArrayContent(file), "UploadedFile", fileName);
            }

            return await client.PostAsync("/Scenes/SaveAttachment", form);
        }

        // Only this first call's redirect is checked; later calls are judged by what the editor
        // shows.
        Assert.Equal($"/Scenes/Edit/{sceneId}", (await AttachAsync("Tide chart", "high water"u8.ToArray())).Headers.Location!.OriginalString);
        await AttachAsync("Harbour map", null, "https://example.org/harbour");
        // 25 * 1024 * 1024 + 1 is 26,214,401 bytes, one byte over 25 MB, so this is the smallest
        // upload the limit should refuse.
        await AttachAsync("Too big", new byte[25 * 1024 * 1024 + 1]);
        Assert.Contains("Attachment files must be 25 MB or smaller.", await EditorAsync(client, sceneId));
        // Neither a file nor a link is posted, which brings up the other refusal message.
        await AttachAsync("Nothing", null);
        var page = await EditorAsync(client, sceneId);
        Assert.Contains("Upload a file or enter an external link.", page);
        Assert.Contains("<a href=\"https://example.org/harbour\">Harbour map</a>", page);

        using var connection = app.Database();
        // The stored FilePath is a site-relative path under /uploads/scenes/{sceneId}/. It serves
        // both as the link in the page and as the location under the web root.
        var (id, filePath) = await connection.QuerySingleAsync<(int, string)>("SELECT SceneAttachmentID, FilePath FROM dbo.SceneAttachments WHERE SceneID = @sceneId AND Title = 'Tide chart'", new { sceneId });
        Assert.StartsWith($"/uploads/scenes/{sceneId}/", filePath);
        Assert.Contains($"<a href=\"{filePath}\">Tide chart</a>", page);
        // The leading slash is trimmed because Path.Combine returns the second path alone when it
        // is rooted, which would drop WebRootPath.
        var file = Path.Combine(app.Services.GetRequiredService<IWebHostEnvironment>().WebRootPath, filePath.TrimStart('/'));
        Assert.Equal("high water", await File.ReadAllTextAsync(file));

        // A page attached as a file is sent as a download, not shown as a page of the site.
        await AttachAsync("Harbour notes", "<p>Harbour notes</p>"u8.ToArray(), fileName: "harbour notes.html");
        // The notes file's stored path is read so it can be fetched and later posted together with
        // the tide chart's id.
        var (notesId, notesPath) = await connection.QuerySingleAsync<(int, string)>("SELECT SceneAttachmentID, FilePath FROM dbo.SceneAttachments WHERE SceneID = @sceneId AND Title = 'Harbour notes'", new { sceneId });
        // The HTML file must come back with a Content-Disposition of attachment, so a browser
        // downloads it instead of rendering it from the site.
        Assert.Equal("attachment", (await client.GetAsync(notesPath)).Content.Headers.ContentDisposition?.DispositionType);

        // Deleting an attachment removes its own file, whatever path the form posts.
        await PostAsync(client, sceneId, "DeleteAttachment", new() { ["id"] = id, ["filePath"] = notesPath });
        // The tide chart's file is gone even though the form posted the notes path, so the delete
        // uses the path stored on the row for that id.
        Assert.False(File.Exists(file));
        // The notes file's disk path is built from the tide chart's folder, since both were
        // uploaded for the same scene.
        var notesFile = Path.Combine(Path.GetDirectoryName(file)!, Path.GetFileName(notesPath));
        Assert.True(File.Exists(notesFile));
        await PostAsync(client, sceneId, "DeleteAttachment", new() { ["id"] = notesId, ["filePath"] = notesPath });
        Assert.False(File.Exists(notesFile));
        // One row is left, the link attachment: the two refused posts saved nothing and both file
        // attachments were deleted.
        Assert.Equal(1, await IdAsync("SELECT COUNT(*) FROM dbo.SceneAttachments WHERE SceneID = @sceneId", new { sceneId }));
    }

    /// <summary>
    /// Each delete action is posted with id 0, which matches no row. PostAsync still requires the
    /// redirect to the editor, and the editor must then load with status 200.
    /// </summary>
    [Fact]
    public async Task RemovingRowsThatAreGoneChangesNothingAndReturnsToTheEditor()
    {
        var (client, _, sceneId) = await NewSceneAsync();
        foreach (var action in new[] { "DeleteThreadEvent", "DeleteAssetEvent", "DeleteAssetCustodyEvent", "DeleteSceneAssetLocation", "DeleteNote", "DeleteChecklistItem", "DeleteAttachment" })
        {
            await PostAsync(client, sceneId, action, new() { ["id"] = "0" });
        }

        Assert.Equal(HttpStatusCode.OK, (await client.GetAsync($"/Scenes/Edit/{sceneId}")).StatusCode);
    }

    /// <summary>
    /// Checks the editor's character section: adding a new or existing character, refusing a
    /// duplicate, editing the scene character, and listing attribute, knowledge and relationship
    /// entries made through PlotLineApp helpers.
    /// </summary>
    [Fact]
    public async Task TheEditorShowsTheScenesCharactersTheirChangesKnowledgeAndRelationships()
    {
        var (client, projectId, sceneId) = await NewSceneAsync();
        var maraId = await app.CreateCharacterAsync(client, projectId, "Mara Quill");
        var threadTitle = PlotLineApp.Unique("Who cut the rope");
        var threadId = await app.CreatePlotThreadAsync(projectId, threadTitle);

        // A new character named in the editor's form joins the project posted beside it.
        await PostAsync(client, sceneId, "AddSceneCharacter", new() { ["ProjectID"] = projectId, ["CharacterID"] = "", ["NewCharacterName"] = "Harbourmaster Crane" });
        // The new character is found by project and name, which shows it was created in the posted
        // ProjectID.
        var craneId = await IdAsync("SELECT CharacterID FROM dbo.Characters WHERE ProjectID = @projectId AND CharacterName = 'Harbourmaster Crane'", new { projectId });
        // Adding the same character again is refused. The post still redirects, and the refusal
        // shows on the next editor page.
        await PostAsync(client, sceneId, "AddSceneCharacter", new() { ["CharacterID"] = craneId });
        // The scene has only one character row, so looking it up by scene finds the added
        // character's SceneCharacterID.
        await PostAsync(client, sceneId, "UpdateSceneCharacter", new() { ["SceneCharacterID"] = await IdAsync("SELECT SceneCharacterID FROM dbo.SceneCharacters WHERE SceneID = @sceneId", new { sceneId }), ["CharacterID"] = craneId, ["EmotionalState"] = "Wary" });
        await PostAsync(client, sceneId, "AddCharacterAttributeEvent", new() { ["CharacterID"] = craneId, ["CharacterAttributeTypeID"] = await LookupAsync("CharacterAttributeTypes", "Injury"), ["AttributeValue"] = "Broken wrist" });
        await app.AddKnowledgeAsync(client, sceneId, craneId, threadId, "Suspects");
        await app.AddRelationshipEventAsync(client, sceneId, await app.PairAsync(craneId, maraId));

        var page = await EditorAsync(client, sceneId);
        Assert.Contains("That character is already in this scene.", page);
        Assert.Contains($"<a href=\"/Characters/Details/{craneId}\">Harbourmaster Crane</a>", page);
        Assert.Contains("name=\"EmotionalState\" value=\"Wary\"", page);
        // The trailing space before </li> is part of the expected markup.
        Assert.Contains("<li>Harbourmaster Crane: Injury Broken wrist </li>", page);
        Assert.Contains($"Harbourmaster Crane <strong>Suspects</strong> {threadTitle}", page);
        // The expected text includes the newline and indent the relationship list renders between
        // the pair's link and the event.
        Assert.Contains("Harbourmaster Crane and Mara Quill</a>:\n                <strong>Strained</strong> 3", page);
    }
}
