/*
 * Exercises the JSON outline import over HTTP. Sample derives a package from the built-in sample
 * JSON, PostAsync sends it to an Import action with chosen checkbox flags and returns the decoded
 * page, and the tests then check preview text, import results and database rows. ProjectCountAsync
 * counts projects with an exact title, which shows whether an Import call wrote anything. Each
 * package gets a unique title so these counts stay exact across tests that share the database.
 */
using System.Net;
using System.Text.RegularExpressions;
using Dapper;
using PlotLine.ViewModels;

namespace PlotLine.Tests;

/// <summary>
/// The sample package, under a title of its own and with one piece of text replaced where a test
/// needs a fault in it. The imports write through ThreadEvent_Save, AssetEvent_Save,
/// AssetCustodyEvent_Save and SceneAssetLocation_Save.
/// </summary>
[Collection(nameof(PlotLineApp))]
public sealed class ImportTests(PlotLineApp app)
{
    /// <summary>
    /// Holds the opening of one scene-character entry in the sample; used as find text, it lets a
    /// test swap the character name in that entry alone.
    /// </summary>
    private const string Tovin = "{ \"characterName\": \"Tovin\", \"roleInScene\": \"Supporting\", \"importance\": 4";

    /// <summary>
    /// The default find and replacement are the same text, so a caller that passes only a title
    /// gets the sample unchanged apart from its title.
    /// </summary>
    private static string Sample(string title, string find = "\"source\"", string replacement = "\"source\"") =>
        ImportIndexViewModel.SampleJson.Replace("\"The Glass Meridian\"", $"\"{title}\"").Replace(find, replacement);

    private static async Task<string> PostAsync(HttpClient client, string action, string json, params string[] flags)
    {
        // Each flag becomes a form field set to "true", as a checked box would post, and JsonText
        // carries the package.
        var fields = flags.ToDictionary(x => x, _ => "true");
        fields["JsonText"] = json;
        var response = await PlotLineApp.PostFormAsync(client, "/Import", $"/Import/{action}", fields);
        // Every call must get a 200 page, including the refusals and the rolled-back failure, so
        // the status is checked before the body is read.
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        // The HTML is decoded so assertions can use plain quotes, apostrophes and arrows.
        return WebUtility.HtmlDecode(await response.Content.ReadAsStringAsync());
    }

    private async Task<int> ProjectCountAsync(string title)
    {
        using var connection = app.Database();
        return await connection.QuerySingleAsync<int>("SELECT COUNT(*) FROM dbo.Projects WHERE ProjectName = @title", new { title });
    }

    [Fact]
    public async Task AnUploadedPackageIsPreviewedWithItsCountsWarningsAndCorrections()
    {
        var client = app.Browser();
        var index = await client.GetStringAsync("/Projects");
        Assert.Contains("href=\"/Import\"", index);
        var page = await client.GetStringAsync("/Import");
        Assert.Contains("Preview the sample package", page);
        Assert.Contains("data-help-key=\"import\"", page);
        // The upload is built by hand as multipart, so the antiforgery token is taken from the
        // form's hidden input and sent with it.
        var token = Regex.Match(page, "name=\"__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)\"").Groups[1].Value;
        using var form = new MultipartFormDataContent
        {
            { new StringContent(token), "__RequestVerificationToken" },
            { new StringContent(Sample(PlotLineApp.Unique("Meridian"), "\"importance\": 10, \"description\": \"Courier", "\"importance\": \"Major\", \"description\": \"Courier")), "JsonFile", "outline.json" }
        };

        var preview = WebUtility.HtmlDecode(await (await client.PostAsync("/Import/Preview", form)).Content.ReadAsStringAsync());

        // The dangling location alias is the only warning; the importance correction is reported
        // on its own line.
        Assert.Contains("Valid: 0 errors, 1 warnings", preview);
        Assert.Contains("<td>Scenes</td><td>8</td>", preview);
        Assert.Contains("<td>Scene appearances</td><td>18</td>", preview);
        Assert.Contains("<td>Scene dependencies</td><td>5</td><td>5</td>", preview);
        Assert.Contains("Location alias \"old stairs\" points to \"Missing Stairwell\"", preview);
        Assert.Contains("package.characters[0].importance: \"Major\" read as 10.", preview);
    }

    [Fact]
    public async Task APackageThatIsNotJsonComesBackWithTheMessageAndDetail()
    {
        var page = await PostAsync(app.Browser(), "Preview", "{ not json");

        Assert.Contains("could not be read as a JSON outline package", page);
        // The parser's own detail is shown after the general message.
        Assert.Contains("is an invalid start of a property name", page);
        Assert.DoesNotContain("Preview:", page);
    }

    [Fact]
    public async Task ACharacterThePackageLacksIsReportedAsUnresolved()
    {
        // Renaming the entry from Tovin to Zed leaves a scene character that matches no character
        // in the package, which gives exactly one unresolved reference.
        var page = await PostAsync(app.Browser(), "Preview", Sample(PlotLineApp.Unique("Meridian"), Tovin, Tovin.Replace("Tovin", "Zed")));

        Assert.Contains("<li>Unmatched scene character: Zed</li>", page);
        Assert.Contains("References that do not resolve: 1.", page);
    }

    [Fact]
    public async Task TheSamplePackageImportsAsAProjectWhosePagesShowEveryRow()
    {
        var client = app.Browser();
        var title = PlotLineApp.Unique("Meridian");

        var page = await PostAsync(client, "Import", Sample(title), "ConfirmImport", "AcknowledgeWarnings");

        Assert.Contains("Import complete.", page);
        Assert.Contains("Created: 2 books, 4 chapters, 8 scenes", page);
        var projectId = int.Parse(Regex.Match(page, "href=\"/Projects/Details/(\\d+)\">Open").Groups[1].Value);
        using var connection = app.Database();
        Assert.Equal("2,4,8,4,5,18,2,3,4,3,10,3,5,5", await connection.QuerySingleAsync<string>(
            @"SELECT CONCAT_WS(',', COUNT(DISTINCT b.BookID), COUNT(DISTINCT c.ChapterID), COUNT(DISTINCT s.SceneID),
                (SELECT COUNT(*) FROM dbo.Characters x WHERE x.ProjectID = @projectId), (SELECT COUNT(*) FROM dbo.Locations x WHERE x.ProjectID = @projectId),
                COUNT(DISTINCT sc.SceneCharacterID), (SELECT COUNT(*) FROM dbo.PlotLines x WHERE x.ProjectID = @projectId),
                (SELECT COUNT(*) FROM dbo.PlotThreads x JOIN dbo.PlotLines l ON l.PlotLineID = x.PlotLineID WHERE l.ProjectID = @projectId),
                COUNT(DISTINCT te.ThreadEventID), (SELECT COUNT(*) FROM dbo.StoryAssets x WHERE x.ProjectID = @projectId),
                COUNT(DISTINCT ae.AssetEventID), COUNT(DISTINCT ce.AssetCustodyEventID), COUNT(DISTINCT al.SceneAssetLocationID),
                (SELECT COUNT(*) FROM dbo.SceneDependencies x WHERE x.ProjectID = @projectId))
              FROM dbo.Books b JOIN dbo.Chapters c ON c.BookID = b.BookID JOIN dbo.Scenes s ON s.ChapterID = c.ChapterID
              LEFT JOIN dbo.SceneCharacters sc ON sc.SceneID = s.SceneID LEFT JOIN dbo.ThreadEvents te ON te.SceneID = s.SceneID
              LEFT JOIN dbo.AssetEvents ae ON ae.SceneID = s.SceneID LEFT JOIN dbo.AssetCustodyEvents ce ON ce.SceneID = s.SceneID
              LEFT JOIN dbo.SceneAssetLocations al ON al.SceneID = s.SceneID
              WHERE b.ProjectID = @projectId", new { projectId }));

        Assert.Contains("Book 2: Book Two: The Clockwork Shore", await client.GetStringAsync($"/Projects/Details/{projectId}"));
        // Imported rows are found by name within the new project, and their pages are then checked
        // for the imported details.
        var sceneId = await app.QueryIdAsync("SELECT s.SceneID FROM dbo.Scenes s JOIN dbo.Chapters c ON c.ChapterID = s.ChapterID JOIN dbo.Books b ON b.BookID = c.BookID WHERE b.ProjectID = @projectId AND s.SceneTitle = 'The Locked Arcade'", new { projectId });
        Assert.Contains("(Must Occur Before, hard)", await client.GetStringAsync($"/Scenes/Edit/{sceneId}"));
        var maraId = await app.QueryIdAsync("SELECT CharacterID FROM dbo.Characters WHERE ProjectID = @projectId AND CharacterName = 'Mara Vale'", new { projectId });
        var mara = await client.GetStringAsync($"/Characters/Details/{maraId}");
        Assert.Contains("Ch 2 / Scene 1: A City Under Glass", mara);
        Assert.Contains("<td>POV Character</td>", mara);
        Assert.Contains("Tidal Causeway", await client.GetStringAsync($"/Locations?projectId={projectId}"));
        Assert.Contains("Sera&#x27;s Pressure", await client.GetStringAsync($"/PlotThreads?projectId={projectId}"));
        var keyId = await app.QueryIdAsync("SELECT StoryAssetID FROM dbo.StoryAssets WHERE ProjectID = @projectId AND AssetName = 'The Brass Key'", new { projectId });
        var asset = WebUtility.HtmlDecode(await client.GetStringAsync($"/StoryAssets/Details/{keyId}"));
        Assert.Contains("Lantern Court</a>", asset);
        Assert.Contains("(none → Changed)", asset);
        Assert.Contains("In The Locked Arcade: Mara Vale (Has Custody)", asset);
    }

    [Fact]
    public async Task ADryRunCountsWhatWouldBeCreatedAndWritesNothing()
    {
        var title = PlotLineApp.Unique("Meridian");

        // DryRun runs the same checks as a real import, and a title count of zero shows that
        // nothing was written.
        var page = await PostAsync(app.Browser(), "Import", Sample(title), "ConfirmImport", "AcknowledgeWarnings", "DryRun");

        Assert.Contains("Dry run: the package passed the checks. Nothing was written.", page);
        Assert.Contains("Would create: 2 books, 4 chapters, 8 scenes,", page);
        Assert.Contains("3 custody events, 5 scene dependencies.", page);
        Assert.Equal(0, await ProjectCountAsync(title));
    }

    [Fact]
    public async Task TheValidationReportDownloadsAsText()
    {
        // Posted with no flags, the report comes back as a plain-text attachment rather than a
        // page.
        var response = await PlotLineApp.PostFormAsync(app.Browser(), "/Import", "/Import/ValidationReport",
            new Dictionary<string, string> { ["JsonText"] = Sample(PlotLineApp.Unique("Meridian")) });

        Assert.Equal("text/plain", response.Content.Headers.ContentType!.MediaType);
        Assert.Equal("import-validation-report.txt", response.Content.Headers.ContentDisposition!.FileName);
        var report = await response.Content.ReadAsStringAsync();
        Assert.Contains("Result: valid, 0 errors, 1 warnings", report);
        Assert.Contains("- Location alias \"old stairs\" points to \"Missing Stairwell\"", report);
    }

    [Fact]
    public async Task TheImportIsRefusedUntilConfirmedWarningsAcknowledgedAndTheDuplicateTitleAllowed()
    {
        var client = app.Browser();
        var title = PlotLineApp.Unique("Meridian");
        await app.CreateProjectAsync(client, title);
        var json = Sample(title);

        // The title already exists, so each Import call that lacks one of the three flags is
        // refused with its own message: confirm, acknowledge warnings, allow duplicate.
        Assert.Contains($"A project titled \"{title}\" already exists.", await PostAsync(client, "Preview", json));
        Assert.Contains("Confirm the import first.", await PostAsync(client, "Import", json, "AcknowledgeWarnings", "AllowDuplicateProjectTitle"));
        Assert.Contains("Acknowledge the warnings before importing.", await PostAsync(client, "Import", json, "ConfirmImport", "AllowDuplicateProjectTitle"));
        Assert.Contains("allow the duplicate title to import it.", await PostAsync(client, "Import", json, "ConfirmImport", "AcknowledgeWarnings"));
        // The count stays at the one project created above until all three flags are sent
        // together, after which it reaches 2.
        Assert.Equal(1, await ProjectCountAsync(title));

        Assert.Contains("Import complete.", await PostAsync(client, "Import", json, "ConfirmImport", "AcknowledgeWarnings", "AllowDuplicateProjectTitle"));
        Assert.Equal(2, await ProjectCountAsync(title));
    }

    [Fact]
    public async Task APackageThatFailsPartWayIsRolledBackWhole()
    {
        var title = PlotLineApp.Unique("Meridian");

        // Replacing that text with 300 characters makes a write fail for length partway through
        // the import, and a count of zero shows that the rows written before it were undone too.
        var page = await PostAsync(app.Browser(), "Import", Sample(title, "Smoke on the Causeway", new string('S', 300)), "ConfirmImport", "AcknowledgeWarnings");

        Assert.Contains("The import failed and was rolled back: nothing was written.", page);
        Assert.Contains("Data too long", page);
        Assert.Equal(0, await ProjectCountAsync(title));
    }
}
