/*
 * Drives the story-asset pages through an HTTP client against the shared app fixture and checks
 * both the rendered HTML and the database rows behind it. The helpers build on each other.
 * KindIdAsync and StateIdAsync turn lookup names into ids, CreateAssetAsync posts a create form
 * that uses them, and TwoAssetsAsync gives most tests a new project holding two assets. Rows that
 * other pages would write, such as events, custody, dependencies and locations, are inserted with
 * SQL, and counts are read back through QueryIdAsync. Each test creates its own uniquely named
 * project and filters its queries by that project's id.
 */
using System.Net;
using Dapper;

namespace PlotLine.Tests;

/// <summary>
/// Membership in the PlotLineApp collection makes xUnit share one fixture instance with the other
/// classes in the collection and run them one after another, not in parallel.
/// </summary>
[Collection(nameof(PlotLineApp))]
public sealed class StoryAssetsTests(PlotLineApp app)
{
    /// <summary>
    /// Looks up an asset kind's id by its name, so forms carry whatever id the database holds for
    /// that kind rather than a fixed number.
    /// </summary>
    private Task<int> KindIdAsync(string name) => app.QueryIdAsync("SELECT AssetKindID FROM dbo.AssetKinds WHERE KindName = @name", new { name });

    /// <summary>
    /// Same lookup as KindIdAsync, for asset states such as Hidden or Found.
    /// </summary>
    private Task<int> StateIdAsync(string name) => app.QueryIdAsync("SELECT AssetStateID FROM dbo.AssetStates WHERE StateName = @name", new { name });

    /// <summary>
    /// Posts a minimal create form: id 0 for a new asset, kind Physical Object and importance 5. It
    /// returns the id taken from the response. Entries in fields replace or add to these defaults,
    /// so a test can change only the kind or add a location.
    /// </summary>
    private async Task<int> CreateAssetAsync(HttpClient client, int projectId, string name, IDictionary<string, string>? fields = null)
    {
        var form = new Dictionary<string, string>
        {
            ["StoryAssetID"] = "0",
            ["ProjectID"] = projectId.ToString(),
            ["AssetName"] = name,
            ["AssetKindID"] = (await KindIdAsync("Physical Object")).ToString(),
            ["Importance"] = "5"
        };
        // A null fields value falls back to an empty dictionary, which leaves the defaults
        // untouched.
        foreach (var field in fields ?? new Dictionary<string, string>())
        {
            // Assigning through the indexer overwrites a default with the same key, where Add
            // would throw on the duplicate.
            form[field.Key] = field.Value;
        }

        // The create page URL goes alongside the save action. The returned id depends on the save
        // responding with a redirect that names the new asset.
        return PlotLineApp.RedirectId(await PlotLineApp.PostFormAsync(client, $"/StoryAssets/Create?projectId={projectId}", "/StoryAssets/Save", form));
    }

    /// <summary>
    /// Creates a uniquely named project holding an asset named Iron key and one named Cellar door.
    /// It returns the same client so that later requests in the test go through it.
    /// </summary>
    private async Task<(HttpClient Client, int ProjectId, int KeyId, int DoorId)> TwoAssetsAsync()
    {
        var client = app.Browser();
        var projectId = await app.CreateProjectAsync(client, PlotLineApp.Unique("Saga"));
        // The awaits run left to right, so the key is always created before the door, and KeyId
        // and DoorId follow that order.
        return (client, projectId, await CreateAssetAsync(client, projectId, "Iron key"), await CreateAssetAsync(client, projectId, "Cellar door"));
    }

    /// <summary>
    /// Counts rows for one ordered pair only, so (key, door) and (door, key) are counted
    /// separately.
    /// </summary>
    private async Task<int> DependencyCountAsync(int sourceId, int targetId) =>
        await app.QueryIdAsync("SELECT COUNT(*) FROM dbo.AssetDependencies WHERE SourceAssetID = @sourceId AND TargetAssetID = @targetId", new { sourceId, targetId });

    [Fact]
    public async Task TheProjectPageLeadsToItsAssetsByName()
    {
        // Only the project id is needed here; the two assets are recognised on the list by their
        // names.
        var (client, projectId, _, _) = await TwoAssetsAsync();

        // The project page must link to that project's asset list.
        Assert.Contains($"href=\"/StoryAssets?projectId={projectId}\"", await client.GetStringAsync($"/Projects/Details/{projectId}"));
        var list = await client.GetStringAsync($"/StoryAssets?projectId={projectId}");
        // Cellar door is expected above Iron key even though the key was created first, so the
        // list is checked for name order rather than creation order.
        Assert.True(list.IndexOf("Cellar door") < list.IndexOf("Iron key"));
    }

    [Fact]
    public async Task CreatingAndEditingAnAssetSavesItsChoices()
    {
        var client = app.Browser();
        var projectId = await app.CreateProjectAsync(client, PlotLineApp.Unique("Saga"));
        // The location is inserted directly, and RETURNING hands back its id for use as the
        // expected option value.
        var wellId = await app.QueryIdAsync("INSERT INTO dbo.Locations (ProjectID, LocationName) VALUES (@projectId, 'The well') RETURNING LocationID", new { projectId });
        // The create page must already offer the project's location before any asset uses it.
        Assert.Contains($"<option value=\"{wellId}\">The well</option>", await client.GetStringAsync($"/StoryAssets/Create?projectId={projectId}"));

        // Every default except the name is overridden: kind Clue, state Hidden, the new location,
        // importance 8, resolved, and a description.
        var assetId = await CreateAssetAsync(client, projectId, "Silver ring", new Dictionary<string, string>
        {
            ["AssetKindID"] = (await KindIdAsync("Clue")).ToString(),
            ["CurrentStateID"] = (await StateIdAsync("Hidden")).ToString(),
            ["CurrentLocationID"] = wellId.ToString(),
            ["Importance"] = "8",
            ["IsResolved"] = "true",
            ["Description"] = "Engraved inside"
        });
        var details = await client.GetStringAsync($"/StoryAssets/Details/{assetId}");
        // The kind is shown as the eyebrow above the heading, and the state is shown as a
        // definition value.
        Assert.Contains("<p class=\"eyebrow\">Clue</p>", details);
        Assert.Contains("<dd>Hidden</dd>", details);
        // The location appears as a link to its own details page, built from the id inserted
        // above.
        Assert.Contains($"<a href=\"/Locations/Details/{wellId}\">The well</a>", details);
        Assert.Contains("Engraved inside", details);

        // The edit post leaves out CurrentStateID, CurrentLocationID, IsResolved and Description,
        // so the saved row shows what becomes of fields the form omits.
        var response = await PlotLineApp.PostFormAsync(client, $"/StoryAssets/Edit/{assetId}", "/StoryAssets/Save", new Dictionary<string, string>
        {
            ["StoryAssetID"] = assetId.ToString(),
            ["ProjectID"] = projectId.ToString(),
            ["AssetName"] = "Gold ring",
            ["AssetKindID"] = (await KindIdAsync("Clue")).ToString(),
            ["Importance"] = "2",
            ["ShowInQuickAddBar"] = "true"
        });

        // Saving an existing asset redirects to that same asset's id rather than creating a new
        // one.
        Assert.Equal(assetId, PlotLineApp.RedirectId(response));
        using var connection = app.Database();
        // Dapper fills the tuple by column position, so the SELECT order must match the tuple's
        // element order.
        var saved = await connection.QuerySingleAsync<(string, int, bool, bool, int?)>(
            "SELECT AssetName, Importance, IsResolved, ShowInQuickAddBar, CurrentLocationID FROM dbo.StoryAssets WHERE StoryAssetID = @assetId", new { assetId });
        // Expected values: the name and importance as posted, IsResolved false and the location
        // null because the edit form left them out, and ShowInQuickAddBar true.
        Assert.Equal(("Gold ring", 2, false, true, (int?)null), saved);
    }

    [Fact]
    public async Task AnAssetWithoutANameOrWithImportanceOutOfRangeComesBackWithMessagesAndOptions()
    {
        var client = app.Browser();
        var projectId = await app.CreateProjectAsync(client, PlotLineApp.Unique("Saga"));
        await app.QueryIdAsync("INSERT INTO dbo.Locations (ProjectID, LocationName) VALUES (@projectId, 'The well') RETURNING LocationID", new { projectId });

        // Two rules fail at once: the name is empty, and importance 11 is above the allowed range
        // of 1 to 10.
        var response = await PlotLineApp.PostFormAsync(client, $"/StoryAssets/Create?projectId={projectId}", "/StoryAssets/Save", new Dictionary<string, string>
        {
            ["StoryAssetID"] = "0",
            ["ProjectID"] = projectId.ToString(),
            ["AssetName"] = "",
            ["AssetKindID"] = (await KindIdAsync("Document")).ToString(),
            ["Importance"] = "11"
        });

        // A rejected form is rendered again with status 200 instead of redirecting, so the body
        // can be read straight from this response.
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        var page = await response.Content.ReadAsStringAsync();
        Assert.Contains("The Asset name field is required.", page);
        Assert.Contains("The field Importance must be between 1 and 10.", page);
        // The posted kind stays selected, which shows that the form's option lists are rebuilt
        // from the posted values.
        Assert.Contains("selected=\"selected\" value=\"" + await KindIdAsync("Document") + "\">Document</option>", page);
        // The state list, with its Unknown choice, and the project's locations are rebuilt as
        // well, not only the kinds.
        Assert.Contains(">Unknown</option>", page);
        Assert.Contains(">The well</option>", page);
        // Nothing is saved for the project when validation fails.
        Assert.Equal(0, await app.QueryIdAsync("SELECT COUNT(*) FROM dbo.StoryAssets WHERE ProjectID = @projectId", new { projectId }));
    }

    [Fact]
    public async Task AssetDetailsShowEventsDependenciesAndCustody()
    {
        var (client, projectId, keyId, doorId) = await TwoAssetsAsync();
        var sceneId = await app.InsertSceneInNewChapterAsync(client, projectId, "Down the well");
        using (var connection = app.Database())
        {
            // Events and custody are recorded from the scene editor; here they are written straight to the tables.
            await connection.ExecuteAsync(
                @"INSERT INTO dbo.Characters (ProjectID, CharacterName) VALUES (@projectId, 'Mara');
                  INSERT INTO dbo.AssetEvents (StoryAssetID, SceneID, AssetEventTypeID, ToStateID, EventTitle)
                  SELECT @keyId, @sceneId, t.AssetEventTypeID, s.AssetStateID, 'Found in the mud'
                  FROM dbo.AssetEventTypes t, dbo.AssetStates s WHERE t.TypeName = 'Discovered' AND s.StateName = 'Found';
                  INSERT INTO dbo.AssetCustodyEvents (StoryAssetID, SceneID, AssetCustodyEventTypeID, Description)
                  SELECT @keyId, @sceneId, t.AssetCustodyEventTypeID, 'Pocketed' FROM dbo.AssetCustodyEventTypes t WHERE t.TypeName = 'Has';
                  INSERT INTO dbo.AssetCustodyEventCustodians (AssetCustodyEventID, CharacterID, CustodianName, CustodyRoleID)
                  SELECT e.AssetCustodyEventID, c.CharacterID, NULL, r.CustodyRoleID FROM dbo.AssetCustodyEvents e, dbo.Characters c, dbo.CustodyRoles r
                  WHERE e.StoryAssetID = @keyId AND c.ProjectID = @projectId AND r.RoleName = 'Has Custody'
                  UNION ALL SELECT e.AssetCustodyEventID, NULL, 'the innkeeper', r.CustodyRoleID FROM dbo.AssetCustodyEvents e, dbo.CustodyRoles r
                  WHERE e.StoryAssetID = @keyId AND r.RoleName = 'Holder';
                  INSERT INTO dbo.AssetDependencies (SourceAssetID, TargetAssetID, AssetDependencyTypeID)
                  SELECT @keyId, @doorId, t.AssetDependencyTypeID FROM dbo.AssetDependencyTypes t WHERE t.TypeName = 'Requires';",
                new { projectId, keyId, doorId, sceneId });
        }

        // The key's page must show everything recorded against it in the scene.
        var details = await client.GetStringAsync($"/StoryAssets/Details/{keyId}");

        Assert.Contains("<strong>Found in the mud</strong> in Down the well", details);
        // The event sets only ToStateID, so its from-state is shown as none.
        Assert.Contains("(none → Found)", details);
        // One custodian comes from a project character and one only from a free-text name, and
        // both are listed with their roles.
        Assert.Contains("In Down the well: Mara (Has Custody), the innkeeper (Holder)", details);
        // The dependency was stored with the key as source and the door as target, yet it reads
        // "Cellar door Requires Iron key". The regex allows any whitespace or line breaks between
        // the parts.
        Assert.Matches(@"Cellar door\s*<strong>Requires</strong>\s*Iron key", details);
    }

    [Fact]
    public async Task ArchivingAnAssetTakesItOffTheList()
    {
        var (client, projectId, keyId, _) = await TwoAssetsAsync();

        // The archive is posted from the asset's details page with an empty form, and the project
        // id travels in the query string.
        var response = await PlotLineApp.PostFormAsync(client, $"/StoryAssets/Details/{keyId}", $"/StoryAssets/Archive/{keyId}?projectId={projectId}", new Dictionary<string, string>());

        // After archiving, the response redirects to the project's asset list rather than back to
        // the asset.
        Assert.Equal($"/StoryAssets?projectId={projectId}", response.Headers.Location!.OriginalString);
        var list = await client.GetStringAsync($"/StoryAssets?projectId={projectId}");
        Assert.DoesNotContain("Iron key", list);
        Assert.Contains("Asset archived.", list);
        // An archived asset's details page answers NotFound, just like an id that does not exist.
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync($"/StoryAssets/Details/{keyId}")).StatusCode);
    }

    [Fact]
    public async Task ADependencyIsAddedAndRemovedFromTheDetailsPage()
    {
        var (client, projectId, keyId, doorId) = await TwoAssetsAsync();

        // Posted from the door's page with the key as source and the door as target; returnAssetId
        // decides which asset page the response redirects to.
        var added = await PlotLineApp.PostFormAsync(client, $"/StoryAssets/Details/{doorId}", $"/StoryAssets/AddDependency?returnAssetId={doorId}", new Dictionary<string, string>
        {
            ["ProjectID"] = projectId.ToString(),
            ["SourceAssetID"] = keyId.ToString(),
            ["TargetAssetID"] = doorId.ToString(),
            ["AssetDependencyTypeID"] = (await app.QueryIdAsync("SELECT AssetDependencyTypeID FROM dbo.AssetDependencyTypes WHERE TypeName = 'Unlocks'")).ToString(),
            ["SourceRequiredStateID"] = (await StateIdAsync("Found")).ToString(),
            ["Description"] = "Only the iron key fits"
        });

        Assert.Equal(doorId, PlotLineApp.RedirectId(added));
        var details = await client.GetStringAsync($"/StoryAssets/Details/{doorId}");
        // The dependency is shown on the door's page as target, type and source, followed by the
        // source's required state taken from SourceRequiredStateID.
        Assert.Matches(@"Cellar door\s*<strong>Unlocks</strong>\s*Iron key\s*<span>\(source must be Found\)</span>", details);
        // The door is the only target of any dependency in this project, so this query returns
        // that single row.
        var dependencyId = await app.QueryIdAsync("SELECT AssetDependencyID FROM dbo.AssetDependencies WHERE TargetAssetID = @doorId", new { doorId });

        var removed = await PlotLineApp.PostFormAsync(client, $"/StoryAssets/Details/{doorId}", $"/StoryAssets/DeleteDependency/{dependencyId}?returnAssetId={doorId}", new Dictionary<string, string>());

        Assert.Equal(doorId, PlotLineApp.RedirectId(removed));
        // With its only dependency removed, the door's page falls back to its empty-list text.
        Assert.Contains("No dependencies yet.", await client.GetStringAsync($"/StoryAssets/Details/{doorId}"));
    }

    /// <summary>
    /// Posts the dependency form as if it came from the asset list page, with type Requires and
    /// both optional state fields left empty.
    /// </summary>
    private async Task<HttpResponseMessage> DropAsync(HttpClient client, int projectId, int sourceId, int targetId) =>
        await PlotLineApp.PostFormAsync(client, $"/StoryAssets?projectId={projectId}", "/StoryAssets/DropDependency", new Dictionary<string, string>
        {
            ["ProjectID"] = projectId.ToString(),
            ["SourceAssetID"] = sourceId.ToString(),
            ["TargetAssetID"] = targetId.ToString(),
            ["AssetDependencyTypeID"] = (await app.QueryIdAsync("SELECT AssetDependencyTypeID FROM dbo.AssetDependencyTypes WHERE TypeName = 'Requires'")).ToString(),
            ["SourceRequiredStateID"] = "",
            ["TargetBlockedStateID"] = ""
        });

    [Fact]
    public async Task DroppingOneAssetOnAnotherMakesTheTargetDependOnIt()
    {
        var (client, projectId, keyId, doorId) = await TwoAssetsAsync();
        // The list page must load the script that handles dragging one asset onto another.
        Assert.Contains("<script src=\"/js/asset-drop.js\"></script>", await client.GetStringAsync($"/StoryAssets?projectId={projectId}"));

        var response = await DropAsync(client, projectId, keyId, doorId);

        Assert.Equal($"/StoryAssets?projectId={projectId}", response.Headers.Location!.OriginalString);
        // Exactly one row is created for the pair, with the dropped asset as the source.
        Assert.Equal(1, await DependencyCountAsync(keyId, doorId));
    }

    [Fact]
    public async Task AnAssetDroppedOnItselfIsIgnored()
    {
        var (client, projectId, keyId, _) = await TwoAssetsAsync();

        // Source and target are the same asset.
        var response = await DropAsync(client, projectId, keyId, keyId);

        // A drop on itself still redirects to the list rather than showing an error.
        Assert.Equal($"/StoryAssets?projectId={projectId}", response.Headers.Location!.OriginalString);
        // No self-dependency row is stored.
        Assert.Equal(0, await DependencyCountAsync(keyId, keyId));
    }

    [Fact]
    public async Task UnknownAssetsAndProjectsAreNotFound()
    {
        var client = app.Browser();

        // Id 0 matches no project or asset, so every page answers NotFound.
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync("/StoryAssets?projectId=0")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync("/StoryAssets/Create?projectId=0")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync("/StoryAssets/Edit/0")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync("/StoryAssets/Details/0")).StatusCode);
    }
}
