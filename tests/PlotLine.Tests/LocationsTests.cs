/*
 * Exercises the location pages of the running app end to end: each test opens a browser client on
 * a new project, creates locations by posting the same forms a user would, and then checks the
 * rendered HTML or the database rows. CreateLocationAsync and NewProjectAsync are the shared setup
 * path, and TreeLine builds the exact list-item markup the tree page is expected to contain, so
 * depth and order can be compared as plain strings. Where the UI offers no route to data
 * (relationships, appearances, assets), rows are written straight to the tables through Dapper
 * before the page is read back.
 */
using System.Net;
using System.Text.RegularExpressions;
using Dapper;

namespace PlotLine.Tests;

/// <summary>
/// Placing the class in the xUnit collection named after PlotLineApp makes it share one fixture
/// instance with the other classes in that collection, and those classes do not run in parallel
/// with it.
/// </summary>
[Collection(nameof(PlotLineApp))]
public sealed class LocationsTests(PlotLineApp app)
{
    /// <summary>
    /// Builds a new-location form and posts it from the Create page to Save, returning the id
    /// RedirectId takes from the response; LocationID "0" marks the form as a new record, and a
    /// null parentId is posted as an empty ParentLocationID.
    /// </summary>
    private static async Task<int> CreateLocationAsync(HttpClient client, int projectId, string name, int? parentId = null, IDictionary<string, string>? fields = null)
    {
        var form = new Dictionary<string, string>
        {
            ["LocationID"] = "0",
            ["ProjectID"] = projectId.ToString(),
            ["LocationName"] = name,
            ["ParentLocationID"] = parentId?.ToString() ?? ""
        };
        // Extra fields are applied after the defaults, so they can add keys or overwrite any
        // default; a null dictionary leaves the form unchanged.
        foreach (var field in fields ?? new Dictionary<string, string>())
        {
            form[field.Key] = field.Value;
        }

        return PlotLineApp.RedirectId(await PlotLineApp.PostFormAsync(client, $"/Locations/Create?projectId={projectId}", "/Locations/Save", form));
    }

    /// <summary>
    /// Reads a LocationTypeID by its TypeName, so tests never depend on the numeric ids of the
    /// seeded types.
    /// </summary>
    private Task<int> TypeIdAsync(string name) => app.QueryIdAsync("SELECT LocationTypeID FROM dbo.LocationTypes WHERE TypeName = @name", new { name });

    /// <summary>
    /// Gives each test its own client and project, and every list URL is filtered by projectId, so
    /// a test only sees the locations it created.
    /// </summary>
    private async Task<(HttpClient Client, int ProjectId)> NewProjectAsync()
    {
        var client = app.Browser();
        return (client, await app.CreateProjectAsync(client, PlotLineApp.Unique("Saga")));
    }

    /// <summary>
    /// The tree line of a location: four non-breaking spaces for each level, then the link.
    /// </summary>
    private static string TreeLine(int depth, int locationId, string name) =>
        $"<li>{string.Concat(Enumerable.Repeat("&#xA0;", depth * 4))}<a href=\"/Locations/Details/{locationId}\">{name}</a></li>";

    [Fact]
    public async Task TheProjectPageLeadsToItsLocationsAsAnIndentedTree()
    {
        // Builds Castle > Hall > Cellar plus a second root, Abbey, which is created last.
        var (client, projectId) = await NewProjectAsync();
        var castleId = await CreateLocationAsync(client, projectId, "Castle");
        var hallId = await CreateLocationAsync(client, projectId, "Hall", castleId);
        var cellarId = await CreateLocationAsync(client, projectId, "Cellar", hallId);
        var abbeyId = await CreateLocationAsync(client, projectId, "Abbey");

        // The project page must link to its location list.
        Assert.Contains($"href=\"/Locations?projectId={projectId}\"", await client.GetStringAsync($"/Projects/Details/{projectId}"));
        var list = await client.GetStringAsync($"/Locations?projectId={projectId}");
        // The expected order puts Abbey before Castle even though Castle was created first, so
        // roots are ordered by name rather than by creation, and each child comes right after its
        // parent at one more level of indentation.
        var lines = new[] { TreeLine(0, abbeyId, "Abbey"), TreeLine(0, castleId, "Castle"), TreeLine(1, hallId, "Hall"), TreeLine(2, cellarId, "Cellar") };
        Assert.All(lines, line => Assert.Contains(line, list));
        // Sorting the expected lines by where they occur in the page gives back the same sequence
        // only when the page lists them in exactly this order.
        Assert.Equal(lines.OrderBy(list.IndexOf), lines);
    }

    [Fact]
    public async Task CreatingAndEditingALocationSavesParentTypeAndDescription()
    {
        var (client, projectId) = await NewProjectAsync();
        var castleId = await CreateLocationAsync(client, projectId, "Castle");
        var abbeyId = await CreateLocationAsync(client, projectId, "Abbey");
        // Hall is created with a parent, a type looked up by name, a description and
        // ShowInQuickAddBar set, so that the edit below has something to change or clear.
        var hallId = await CreateLocationAsync(client, projectId, "Hall", castleId, new Dictionary<string, string>
        {
            ["LocationTypeID"] = (await TypeIdAsync("Room")).ToString(),
            ["Description"] = "Long and cold",
            ["ShowInQuickAddBar"] = "true"
        });
        var details = await client.GetStringAsync($"/Locations/Details/{hallId}");
        Assert.Contains("Long and cold", details);
        // The details page links to the parent by id and name.
        Assert.Contains($"<a href=\"/Locations/Details/{castleId}\">Castle</a>", details);

        // The edit moves Hall under Abbey, renames it and changes its type, and it leaves out
        // Description and ShowInQuickAddBar.
        var response = await PlotLineApp.PostFormAsync(client, $"/Locations/Edit/{hallId}", "/Locations/Save", new Dictionary<string, string>
        {
            ["LocationID"] = hallId.ToString(),
            ["ProjectID"] = projectId.ToString(),
            ["LocationName"] = "Refectory",
            ["ParentLocationID"] = abbeyId.ToString(),
            ["LocationTypeID"] = (await TypeIdAsync("Building")).ToString()
        });

        Assert.Equal(hallId, PlotLineApp.RedirectId(response));
        var edit = await client.GetStringAsync($"/Locations/Edit/{hallId}");
        // Abbey must now be the selected parent option.
        Assert.Contains($"<option selected=\"selected\" value=\"{abbeyId}\">", edit);
        Assert.Contains($"<option selected=\"selected\" value=\"{await TypeIdAsync("Building")}\">Building</option>", edit);
        // The location being edited must not be offered as its own parent.
        Assert.DoesNotContain($"<option value=\"{hallId}\">", edit);
        // ShowInQuickAddBar is missing from the edit post, just as an unticked box would be, so
        // the stored flag is expected to be cleared to 0 and not kept from the create.
        Assert.Equal(0, await app.QueryIdAsync("SELECT ShowInQuickAddBar FROM dbo.Locations WHERE LocationID = @hallId", new { hallId }));
    }

    [Fact]
    public async Task ALocationWithoutANameComesBackWithTheMessageAndOptions()
    {
        var (client, projectId) = await NewProjectAsync();
        await CreateLocationAsync(client, projectId, "Castle");

        // Posting an empty name must redisplay the form rather than save it.
        var response = await PlotLineApp.PostFormAsync(client, $"/Locations/Create?projectId={projectId}", "/Locations/Save", new Dictionary<string, string>
        {
            ["LocationID"] = "0",
            ["ProjectID"] = projectId.ToString(),
            ["LocationName"] = ""
        });

        // A 200 response with the page body, not a redirect, shows that the save was refused.
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        var page = await response.Content.ReadAsStringAsync();
        Assert.Contains("The Location name field is required.", page);
        // The redisplayed form still has to fill its dropdowns: the existing Castle as a parent
        // option and the seeded Outdoor Area as a type option.
        Assert.Contains(">Castle</option>", page);
        Assert.Contains(">Outdoor Area</option>", page);
    }

    [Fact]
    public async Task LocationDetailsShowPlacesRelationshipsScenesCharactersAndAssets()
    {
        var (client, projectId) = await NewProjectAsync();
        var castleId = await CreateLocationAsync(client, projectId, "Castle");
        var hallId = await CreateLocationAsync(client, projectId, "Hall", castleId);
        var abbeyId = await CreateLocationAsync(client, projectId, "Abbey");
        // The scene is placed at Castle, so the castle page has a scene to list.
        var sceneId = await app.InsertSceneInNewChapterAsync(client, projectId, "Siege", castleId);
        using (var connection = app.Database())
        {
            // Appearances and placements are recorded from the scene editor; here they are written straight to the tables.
            await connection.ExecuteAsync(
                @"INSERT INTO dbo.LocationRelationships (FromLocationID, ToLocationID, LocationRelationshipTypeID)
                  SELECT @abbeyId, @castleId, t.LocationRelationshipTypeID FROM dbo.LocationRelationshipTypes t WHERE t.TypeName = 'Within Sight';
                  INSERT INTO dbo.Characters (ProjectID, CharacterName) VALUES (@projectId, 'Mara');
                  INSERT INTO dbo.SceneCharacters (SceneID, CharacterID, RoleInSceneTypeID, EntryLocationID)
                  SELECT @sceneId, c.CharacterID, r.CharacterRoleInSceneTypeID, @castleId FROM dbo.Characters c, dbo.CharacterRoleInSceneTypes r
                  WHERE c.ProjectID = @projectId AND r.TypeName = 'POV Character';
                  INSERT INTO dbo.StoryAssets (ProjectID, AssetName, AssetKindID) SELECT @projectId, 'Banner', k.AssetKindID FROM dbo.AssetKinds k WHERE k.KindName = 'Object';
                  INSERT INTO dbo.SceneAssetLocations (SceneID, StoryAssetID, LocationID, Description)
                  SELECT @sceneId, a.StoryAssetID, @castleId, 'On the tower' FROM dbo.StoryAssets a WHERE a.ProjectID = @projectId;",
                new { projectId, castleId, abbeyId, sceneId });
        }

        var details = await client.GetStringAsync($"/Locations/Details/{castleId}");

        Assert.Contains($"<li><a href=\"/Locations/Details/{hallId}\">Hall</a></li>", details);
        // The relationship runs from Abbey to Castle, yet it must appear on Castle's page, so
        // relationships are listed where a location is the target as well as where it is the
        // source.
        Assert.Matches(@"<td>Abbey</td>\s*<td>Within Sight</td>\s*<td>Castle</td>", details);
        Assert.Contains("Scene 1: Siege</a>", details);
        // Mara's entry shows her role in the scene and the scene's place as book, chapter and
        // scene number.
        Assert.Matches(@"<strong>Mara</strong>\s*<span>\(POV Character\)</span>\s*in Dawn, chapter 1, scene 1: Siege", details);
        // The Banner row carries the placement's Description, "On the tower", as a muted note.
        Assert.Matches(@"Banner</a>\s*in Siege\s*<span class=""muted"">On the tower</span>", details);
    }

    [Fact]
    public async Task ArchivingALocationTakesItOffTheTree()
    {
        var (client, projectId) = await NewProjectAsync();
        var castleId = await CreateLocationAsync(client, projectId, "Castle");

        // The archive action takes an empty form; projectId in the query string decides where the
        // redirect goes.
        var response = await PlotLineApp.PostFormAsync(client, $"/Locations/Details/{castleId}", $"/Locations/Archive/{castleId}?projectId={projectId}", new Dictionary<string, string>());

        Assert.Equal($"/Locations?projectId={projectId}", response.Headers.Location!.OriginalString);
        var list = await client.GetStringAsync($"/Locations?projectId={projectId}");
        // The list checks both that the archived name is gone and that the confirmation message is
        // shown.
        Assert.DoesNotContain("Castle", list);
        Assert.Contains("Location archived.", list);
        // An archived location's details page answers 404, the same as an id that does not exist.
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync($"/Locations/Details/{castleId}")).StatusCode);
    }

    [Fact]
    public async Task ARelationshipIsAddedAndArchivedFromTheDetailsPage()
    {
        var (client, projectId) = await NewProjectAsync();
        var towerId = await CreateLocationAsync(client, projectId, "Tower");
        var gateId = await CreateLocationAsync(client, projectId, "Gate");

        // Adds a relationship from Tower to Gate with only some of the flags posted; flags left
        // out should come back as No.
        var added = await PlotLineApp.PostFormAsync(client, $"/Locations/Details/{towerId}", "/Locations/SaveRelationship", new Dictionary<string, string>
        {
            ["ProjectID"] = projectId.ToString(),
            ["FromLocationID"] = towerId.ToString(),
            ["ToLocationID"] = gateId.ToString(),
            ["LocationRelationshipTypeID"] = (await app.QueryIdAsync("SELECT LocationRelationshipTypeID FROM dbo.LocationRelationshipTypes WHERE TypeName = 'Nearby'")).ToString(),
            ["IsBidirectional"] = "true",
            ["Strength"] = "7",
            ["CanHearLoudNoise"] = "true",
            ["CanSeeMovement"] = "true",
            ["Notes"] = "Guards call out"
        });

        // After saving, the response redirects to the page of the From location (Tower).
        Assert.Equal(towerId, PlotLineApp.RedirectId(added));
        var gate = await client.GetStringAsync($"/Locations/Details/{gateId}");
        // Read on Gate's page, the target: the row shows Tower, Nearby and Gate, Yes for the
        // bidirectional flag, Strength 7, and then Yes only for the two flags that were posted,
        // with every other flag column No, followed by the notes.
        Assert.Matches(@"<td>Tower</td>\s*<td>Nearby</td>\s*<td>Gate</td>\s*<td>Yes</td>\s*<td>7</td>\s*<td>No</td>\s*<td>Yes</td>\s*<td>Yes</td>\s*<td>No</td>\s*<td>No</td>\s*<td>Guards call out</td>", gate);
        // Tower has only this one relationship, so filtering by FromLocationID is enough to find
        // its id.
        var relationshipId = await app.QueryIdAsync("SELECT LocationRelationshipID FROM dbo.LocationRelationships WHERE FromLocationID = @towerId", new { towerId });

        // returnLocationId picks the page to redirect back to after the archive.
        var archived = await PlotLineApp.PostFormAsync(client, $"/Locations/Details/{towerId}", $"/Locations/ArchiveRelationship/{relationshipId}?returnLocationId={towerId}", new Dictionary<string, string>());

        Assert.Equal(towerId, PlotLineApp.RedirectId(archived));
        // Once archived, the relationship no longer counts, so Tower's page falls back to its
        // empty message.
        Assert.Contains("No relationships yet.", await client.GetStringAsync($"/Locations/Details/{towerId}"));
    }

    [Fact]
    public async Task AParentThatIsArchivedMissingOrInsideTheLocationIsNotKept()
    {
        var (client, projectId) = await NewProjectAsync();
        var castleId = await CreateLocationAsync(client, projectId, "Castle");
        var hallId = await CreateLocationAsync(client, projectId, "Hall", castleId);
        var ruinId = await CreateLocationAsync(client, projectId, "Ruin");
        // Ruin is archived before anything is created under it.
        await PlotLineApp.PostFormAsync(client, $"/Locations/Details/{ruinId}", $"/Locations/Archive/{ruinId}?projectId={projectId}", new Dictionary<string, string>());

        // A parent that is archived is not kept, so Cellar is expected at the root (depth 0).
        var underRuinId = await CreateLocationAsync(client, projectId, "Cellar", ruinId);
        // int.MaxValue is used as a parent id that no location in the test has, so Crypt is also
        // expected at the root.
        var underMissingId = await CreateLocationAsync(client, projectId, "Crypt", int.MaxValue);
        // Moving Castle under its own child Hall would form a loop, so that parent is dropped:
        // Castle stays a root with Hall below it.
        await PlotLineApp.PostFormAsync(client, $"/Locations/Edit/{castleId}", "/Locations/Save", new Dictionary<string, string>
        {
            ["LocationID"] = castleId.ToString(),
            ["ProjectID"] = projectId.ToString(),
            ["LocationName"] = "Castle",
            ["ParentLocationID"] = hallId.ToString()
        });

        var list = await client.GetStringAsync($"/Locations?projectId={projectId}");
        Assert.Contains(TreeLine(0, underRuinId, "Cellar"), list);
        Assert.Contains(TreeLine(0, underMissingId, "Crypt"), list);
        Assert.Contains(TreeLine(0, castleId, "Castle"), list);
        Assert.Contains(TreeLine(1, hallId, "Hall"), list);
    }

    [Fact]
    public async Task APlaceInsideAnArchivedPlaceIsStillListedAndKeptOnAnAssetsUnchangedSave()
    {
        var (client, projectId) = await NewProjectAsync();
        var castleId = await CreateLocationAsync(client, projectId, "Castle");
        // Hall is under Castle, and the asset Seal is placed at Hall before Castle is archived.
        var hallId = await CreateLocationAsync(client, projectId, "Hall", castleId);
        var kindId = await app.QueryIdAsync("SELECT AssetKindID FROM dbo.AssetKinds WHERE KindName = 'Clue'");
        // The INSERT returns the new StoryAssetID through RETURNING, so the same id-reading helper
        // can run it.
        var assetId = await app.QueryIdAsync("INSERT INTO dbo.StoryAssets (ProjectID, AssetName, AssetKindID, CurrentLocationID) VALUES (@projectId, 'Seal', @kindId, @hallId) RETURNING StoryAssetID", new { projectId, kindId, hallId });
        await PlotLineApp.PostFormAsync(client, $"/Locations/Details/{castleId}", $"/Locations/Archive/{castleId}?projectId={projectId}", new Dictionary<string, string>());

        // Archiving a parent does not hide its child; Hall moves up to depth 0.
        Assert.Contains(TreeLine(0, hallId, "Hall"), await client.GetStringAsync($"/Locations?projectId={projectId}"));
        var edit = await client.GetStringAsync($"/StoryAssets/Edit/{assetId}");
        // The match starts at the select named CurrentLocationID, and the tempered token stops the
        // scan at that select's closing tag, so only a selected option inside this dropdown can be
        // captured; Group 1 is its value, or an empty string when there is none.
        var selected = Regex.Match(edit, "name=\"CurrentLocationID\">(?:(?!</select>)[\\s\\S])*<option selected=\"selected\" value=\"(\\d+)\"").Groups[1].Value;
        // The asset is saved with whatever the form had selected, as a user who changes nothing
        // would do.
        await PlotLineApp.PostFormAsync(client, $"/StoryAssets/Edit/{assetId}", "/StoryAssets/Save", new Dictionary<string, string>
        {
            ["StoryAssetID"] = assetId.ToString(),
            ["ProjectID"] = projectId.ToString(),
            ["AssetName"] = "Seal",
            ["AssetKindID"] = kindId.ToString(),
            ["Importance"] = "5",
            ["CurrentLocationID"] = selected
        });

        // Hall has to remain the asset's location, which holds only if the edit form offered and
        // preselected Hall even though its parent is archived.
        Assert.Equal(hallId, await app.QueryIdAsync("SELECT CurrentLocationID FROM dbo.StoryAssets WHERE StoryAssetID = @assetId", new { assetId }));
    }

    [Fact]
    public async Task UnknownLocationsAndProjectsAreNotFound()
    {
        var client = app.Browser();

        // Id 0 is used as a project and location that do not exist; every list, create, edit and
        // details route must answer 404 for it.
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync("/Locations?projectId=0")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync("/Locations/Create?projectId=0")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync("/Locations/Edit/0")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync("/Locations/Details/0")).StatusCode);
    }
}
