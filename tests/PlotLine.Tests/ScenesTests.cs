/*
 * Tests the scene pages outside the editor's sub-forms: creating and saving, validation failures,
 * archiving, ordering, renumbering, moving to another chapter, scene dependencies and 404s.
 * ChapterScenesAsync reads the order back from the chapter page by pulling each Scene label in
 * <strong>, so scenes A and B numbered 1 and 2 read "1: A | 2: B". Most tests assert on that
 * string. Forms go through PlotLineApp.PostFormAsync along with the page they come from. A
 * successful action is judged by its redirect, a refused one by a 200 page carrying the message.
 */
using System.Net;
using System.Text.RegularExpressions;
using Dapper;

namespace PlotLine.Tests;

[Collection(nameof(PlotLineApp))]
public sealed class ScenesTests(PlotLineApp app)
{
    /// <summary>
    /// The chapter page's scenes as "number: title", in the order shown.
    /// </summary>
    internal static async Task<string> ChapterScenesAsync(HttpClient client, int chapterId) =>
        string.Join(" | ", Regex.Matches(await client.GetStringAsync($"/Chapters/Details/{chapterId}"), "<strong>Scene ([^<]+)</strong>").Select(x => x.Groups[1].Value));

    /// <summary>
    /// Posts to the given action with the scene's editor as the page argument, for forms that the
    /// editor holds.
    /// </summary>
    private static Task<HttpResponseMessage> PostFromEditorAsync(HttpClient client, int sceneId, string action, Dictionary<string, string> fields) =>
        PlotLineApp.PostFormAsync(client, $"/Scenes/Edit/{sceneId}", action, fields);

    /// <summary>
    /// The create form must list the project's Tension metric and the Build Tension purpose. Their
    /// ids are read from the database and posted under indexed names such as Metrics[0].Value,
    /// which bind to list entries.
    /// </summary>
    [Fact]
    public async Task CreatingASceneSavesItsPurposesAndMetricValues()
    {
        var client = app.Browser();
        var (projectId, _, chapterId) = await app.CreateChapterInNewProjectAsync(client);
        var form = await client.GetStringAsync($"/Scenes/Create?chapterId={chapterId}");
        Assert.Contains("Tension (1–10)", form);
        Assert.Contains("Build Tension", form);
        using var connection = app.Database();
        var tension = await connection.QuerySingleAsync<int>("SELECT MetricTypeID FROM dbo.SceneMetricTypes WHERE ProjectID = @projectId AND MetricName = 'Tension'", new { projectId });
        var setup = await connection.QuerySingleAsync<int>("SELECT ScenePurposeTypeID FROM dbo.ScenePurposeTypes WHERE PurposeName = 'Setup'");

        // Value 7 lies within the posted range of 1 to 10, so the metric row is saved with its
        // note.
        var sceneId = await app.CreateSceneAsync(client, chapterId, "The keeper wakes", new Dictionary<string, string>
        {
            ["Summary"] = "Dawn at the lamp",
            ["StartDateTime"] = "2024-03-01T08:00",
            ["SelectedPurposeTypeIds[0]"] = setup.ToString(),
            ["Metrics[0].MetricTypeID"] = tension.ToString(),
            ["Metrics[0].MinValue"] = "1",
            ["Metrics[0].MaxValue"] = "10",
            ["Metrics[0].Value"] = "7",
            ["Metrics[0].Notes"] = "Quiet dread"
        });

        Assert.Equal(setup, await connection.QuerySingleAsync<int>("SELECT ScenePurposeTypeID FROM dbo.ScenePurposes WHERE SceneID = @sceneId", new { sceneId }));
        Assert.Equal((7, "Quiet dread"), await connection.QuerySingleAsync<(int, string)>("SELECT Value, Notes FROM dbo.SceneMetricValues WHERE SceneID = @sceneId AND MetricTypeID = @tension", new { sceneId, tension }));
        // A scene made without a SceneNumber is shown as scene 1 in its chapter.
        Assert.Equal("1: The keeper wakes", await ChapterScenesAsync(client, chapterId));
    }

    /// <summary>
    /// A blank SceneTitle must re-render the create form with status 200 instead of redirecting.
    /// The page keeps the posted summary and still fills every select list and checkbox group.
    /// </summary>
    [Fact]
    public async Task ASceneWithoutATitleComesBackWithTheMessageAndEveryList()
    {
        var client = app.Browser();
        var (_, _, chapterId) = await app.CreateChapterInNewProjectAsync(client);

        var response = await PlotLineApp.PostFormAsync(client, $"/Scenes/Create?chapterId={chapterId}", "/Scenes/Save", new Dictionary<string, string>
        {
            ["SceneID"] = "0",
            ["ChapterID"] = chapterId.ToString(),
            ["SceneTitle"] = "",
            ["Summary"] = "Kept summary"
        });

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        var page = await response.Content.ReadAsStringAsync();
        Assert.Contains("The Scene title field is required.", page);
        Assert.Contains("Kept summary", page);
        // Each entry is text from a list the form builds from the database, so a failed post that
        // rebuilt the page without its lists would miss them.
        foreach (var option in new[] { ">Relative</option>", ">Hours</option>", ">Approximate</option>", ">Outlined</option>", "Worldbuilding", "Emotional Weight (1–10)", "Chapter 1: Arrival" })
        {
            Assert.Contains(option, page);
        }
    }

    /// <summary>
    /// The metric type id is taken from the editor's hidden Metrics[0].MetricTypeID field. A value
    /// of 11 against a maximum of 10 is refused, with the message naming the range.
    /// </summary>
    [Fact]
    public async Task AMetricValueOutsideItsRangeIsRefused()
    {
        var client = app.Browser();
        var (_, _, chapterId) = await app.CreateChapterInNewProjectAsync(client);
        var sceneId = await app.CreateSceneAsync(client, chapterId, "Storm");
        var editor = await client.GetStringAsync($"/Scenes/Edit/{sceneId}");
        var metricTypeId = Regex.Match(editor, "name=\"Metrics\\[0\\].MetricTypeID\" value=\"(\\d+)\"").Groups[1].Value;

        var response = await PostFromEditorAsync(client, sceneId, "/Scenes/Save", new Dictionary<string, string>
        {
            ["SceneID"] = sceneId.ToString(),
            ["ChapterID"] = chapterId.ToString(),
            ["SceneTitle"] = "Storm",
            ["Metrics[0].MetricTypeID"] = metricTypeId,
            ["Metrics[0].MinValue"] = "1",
            ["Metrics[0].MaxValue"] = "10",
            ["Metrics[0].Value"] = "11"
        });

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        Assert.Contains("Enter a value from 1 to 10.", await response.Content.ReadAsStringAsync());
        using var connection = app.Database();
        // No SceneMetricValues row exists for the scene afterwards, so the out-of-range value is
        // not written.
        Assert.Equal(0, await connection.ExecuteScalarAsync<int>("SELECT COUNT(*) FROM dbo.SceneMetricValues WHERE SceneID = @sceneId", new { sceneId }));
    }

    [Fact]
    public async Task EditingASceneShowsTheFilledFormAndTheChapterLinksToIt()
    {
        var client = app.Browser();
        var (_, _, chapterId) = await app.CreateChapterInNewProjectAsync(client);
        // This scene starts with purpose 2 checked, and the save below posts only purpose 4.
        var sceneId = await app.CreateSceneAsync(client, chapterId, "Working title", new Dictionary<string, string> { ["SelectedPurposeTypeIds[0]"] = "2" });
        await app.CreateSceneAsync(client, chapterId, "Second", new Dictionary<string, string> { ["SceneNumber"] = "2" });
        var drafted = await app.RevisionStatusIdAsync("Drafted");

        // The edit changes the number to 1.5 along with the title, the time fields and the
        // revision status.
        var response = await PostFromEditorAsync(client, sceneId, "/Scenes/Save", new Dictionary<string, string>
        {
            ["SceneID"] = sceneId.ToString(),
            ["ChapterID"] = chapterId.ToString(),
            ["SceneNumber"] = "1.5",
            ["SceneTitle"] = "The wreck",
            ["TimeModeID"] = "2",
            ["TimeConfidenceID"] = "2",
            ["RelativeTimeText"] = "That night",
            ["RevisionStatusID"] = drafted.ToString(),
            ["SelectedPurposeTypeIds[0]"] = "4"
        });

        Assert.Equal($"/Scenes/Edit/{sceneId}", response.Headers.Location!.OriginalString);
        var editor = await client.GetStringAsync($"/Scenes/Edit/{sceneId}");
        Assert.Contains("value=\"The wreck\"", editor);
        Assert.Contains("value=\"That night\"", editor);
        Assert.Contains($"<option selected=\"selected\" value=\"{drafted}\">Drafted</option>", editor);
        Assert.Contains("value=\"4\" checked=\"checked\"", editor);
        // Purpose 2 is no longer checked, so saving replaces the scene's purposes with the posted
        // set rather than adding to them.
        Assert.DoesNotContain("value=\"2\" checked=\"checked\"", editor);
        // 1.5 sorts before 2, so scenes are ordered by number and a number with a fraction is kept
        // as posted.
        Assert.Equal("1.5: The wreck | 2: Second", await ChapterScenesAsync(client, chapterId));
        Assert.Contains($"href=\"/Scenes/Edit/{sceneId}\"", await client.GetStringAsync($"/Chapters/Details/{chapterId}"));
    }

    /// <summary>
    /// Archiving redirects to the chapter with a message, drops the scene from the chapter's list
    /// and makes its editor return 404.
    /// </summary>
    [Fact]
    public async Task ArchivingASceneTakesItOffItsChapter()
    {
        var client = app.Browser();
        var (_, _, chapterId) = await app.CreateChapterInNewProjectAsync(client);
        var sceneId = await app.CreateSceneAsync(client, chapterId, "Cut scene");

        var response = await PostFromEditorAsync(client, sceneId, $"/Scenes/Archive/{sceneId}?chapterId={chapterId}", new Dictionary<string, string>());

        Assert.Equal($"/Chapters/Details/{chapterId}", response.Headers.Location!.OriginalString);
        var details = await client.GetStringAsync($"/Chapters/Details/{chapterId}");
        Assert.DoesNotContain("Cut scene", details);
        Assert.Contains("Scene archived.", details);
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync($"/Scenes/Edit/{sceneId}")).StatusCode);
    }

    /// <summary>
    /// Three scenes made without numbers all show as 1, so this checks that moving changes order
    /// without renumbering. Starting from A, B, C, moving C up gives A, C, B, and moving A down
    /// then gives C, A, B.
    /// </summary>
    [Fact]
    public async Task MovingScenesUpAndDownReordersTheChapter()
    {
        var client = app.Browser();
        var (_, _, chapterId) = await app.CreateChapterInNewProjectAsync(client);
        var first = await app.CreateSceneAsync(client, chapterId, "A");
        await app.CreateSceneAsync(client, chapterId, "B");
        var third = await app.CreateSceneAsync(client, chapterId, "C");

        await PlotLineApp.PostFormAsync(client, $"/Chapters/Details/{chapterId}", $"/Scenes/MoveUp/{third}?chapterId={chapterId}", new Dictionary<string, string>());
        var response = await PlotLineApp.PostFormAsync(client, $"/Chapters/Details/{chapterId}", $"/Scenes/MoveDown/{first}?chapterId={chapterId}", new Dictionary<string, string>());

        Assert.Equal($"/Chapters/Details/{chapterId}", response.Headers.Location!.OriginalString);
        Assert.Equal("1: C | 1: A | 1: B", await ChapterScenesAsync(client, chapterId));
    }

    /// <summary>
    /// The first scene has nothing above it to swap with, so the order stays A, B.
    /// </summary>
    [Fact]
    public async Task MovingTheFirstSceneUpChangesNothing()
    {
        var client = app.Browser();
        var (_, _, chapterId) = await app.CreateChapterInNewProjectAsync(client);
        var first = await app.CreateSceneAsync(client, chapterId, "A");
        await app.CreateSceneAsync(client, chapterId, "B");

        await PlotLineApp.PostFormAsync(client, $"/Chapters/Details/{chapterId}", $"/Scenes/MoveUp/{first}?chapterId={chapterId}", new Dictionary<string, string>());

        Assert.Equal("1: A | 1: B", await ChapterScenesAsync(client, chapterId));
    }

    /// <summary>
    /// The source chapter holds Stays at 1 and Moves at 2, and the target holds Was first at 4.
    /// Moving to the start with RenumberScenes renumbers the target to Moves 1 and Was first 2.
    /// </summary>
    [Fact]
    public async Task AScenePreviewedAndMovedToTheStartOfAnotherChapterIsRenumbered()
    {
        var client = app.Browser();
        var (_, bookId, chapterId) = await app.CreateChapterInNewProjectAsync(client);
        var target = await app.CreateChapterAsync(client, bookId, "Storm");
        await app.CreateSceneAsync(client, chapterId, "Stays");
        var moved = await app.CreateSceneAsync(client, chapterId, "Moves", new Dictionary<string, string> { ["SceneNumber"] = "2" });
        await app.CreateSceneAsync(client, target, "Was first", new Dictionary<string, string> { ["SceneNumber"] = "4" });
        var move = new Dictionary<string, string>
        {
            ["SceneID"] = moved.ToString(),
            ["TargetChapterID"] = target.ToString(),
            ["Position"] = "Start",
            ["RenumberScenes"] = "true"
        };

        // The preview describes the planned move without changing data, as the following check
        // that Moves is still scene 2 in its chapter shows.
        var preview = await (await PostFromEditorAsync(client, moved, "/Scenes/PreviewMove", move)).Content.ReadAsStringAsync();

        Assert.Contains("From</dt>\n    <dd>Book 1: Dawn / Chapter 1: Arrival, scene 2</dd>", preview);
        Assert.Contains("Chapter 1: Storm, at the start (place 1)", preview);
        Assert.Contains("this scene becomes scene 1.", preview);
        Assert.Contains("No open warnings for this scene.", preview);
        Assert.Equal("2: Moves", (await ChapterScenesAsync(client, chapterId)).Split(" | ")[1]);

        // The same fields are posted to ConfirmMove from the editor page to carry the move out.
        var response = await PlotLineApp.PostFormAsync(client, $"/Scenes/Edit/{moved}", "/Scenes/ConfirmMove", move);

        Assert.Equal($"/Scenes/Edit/{moved}", response.Headers.Location!.OriginalString);
        // The source chapter keeps Stays at 1; its number did not change.
        Assert.Equal("1: Stays", await ChapterScenesAsync(client, chapterId));
        Assert.Equal("1: Moves | 2: Was first", await ChapterScenesAsync(client, target));
    }

    /// <summary>
    /// Renumbering replaces 2.5 and 7 with 1 and 2 and keeps the scenes' order.
    /// </summary>
    [Fact]
    public async Task RenumberingAChapterNumbersItsScenesInOrder()
    {
        var client = app.Browser();
        var (_, _, chapterId) = await app.CreateChapterInNewProjectAsync(client);
        await app.CreateSceneAsync(client, chapterId, "A", new Dictionary<string, string> { ["SceneNumber"] = "2.5" });
        await app.CreateSceneAsync(client, chapterId, "B", new Dictionary<string, string> { ["SceneNumber"] = "7" });

        var response = await PlotLineApp.PostFormAsync(client, $"/Chapters/Details/{chapterId}", $"/Scenes/RenumberChapter?chapterId={chapterId}", new Dictionary<string, string>());

        Assert.Equal($"/Chapters/Details/{chapterId}", response.Headers.Location!.OriginalString);
        Assert.Equal("1: A | 2: B", await ChapterScenesAsync(client, chapterId));
    }

    /// <summary>
    /// RelatedDependsOnCurrent, posted from the clue scene, makes the reveal depend on the clue.
    /// The reveal's editor then lists the clue under This scene needs, and the clue's editor lists
    /// the reveal under Scenes that need this scene.
    /// </summary>
    [Fact]
    public async Task ADependencyIsListedFromBothScenesUntilItIsRemoved()
    {
        var client = app.Browser();
        var (projectId, _, chapterId) = await app.CreateChapterInNewProjectAsync(client);
        var setup = await app.CreateSceneAsync(client, chapterId, "The clue");
        var payoff = await app.CreateSceneAsync(client, chapterId, "The reveal");

        await PostFromEditorAsync(client, setup, "/Scenes/AddSceneDependency", new Dictionary<string, string>
        {
            ["ProjectID"] = projectId.ToString(),
            ["CurrentSceneID"] = setup.ToString(),
            ["RelatedSceneID"] = payoff.ToString(),
            ["Direction"] = "RelatedDependsOnCurrent",
            ["SceneDependencyTypeID"] = "2",
            ["Description"] = "The reveal pays off the clue",
            ["IsHardDependency"] = "true"
        });

        var needing = await client.GetStringAsync($"/Scenes/Edit/{payoff}");
        var needed = await client.GetStringAsync($"/Scenes/Edit/{setup}");
        // The regexes allow any whitespace between tags, so only the order of heading, list and
        // link is fixed.
        Assert.Matches("This scene needs</h3>\\s*<ul>\\s*<li>\\s*<a href=\"/Scenes/Edit/" + setup + "\">Dawn / Ch 1 / Scene 1: The clue</a>\\s*\\(Reveal Setup, hard\\) The reveal pays off the clue", needing);
        Assert.Matches("Scenes that need this scene</h3>\\s*<ul>\\s*<li>\\s*<a href=\"/Scenes/Edit/" + payoff + "\">", needed);

        // The dependency id is taken from the delete form's action URL in the clue's editor.
        var dependencyId = Regex.Match(needed, "/Scenes/DeleteSceneDependency/(\\d+)").Groups[1].Value;
        // The posted sceneId chooses the editor the delete redirects to.
        var response = await PostFromEditorAsync(client, setup, $"/Scenes/DeleteSceneDependency/{dependencyId}", new Dictionary<string, string> { ["sceneId"] = setup.ToString() });

        Assert.Equal($"/Scenes/Edit/{setup}", response.Headers.Location!.OriginalString);
        Assert.DoesNotContain("The reveal pays off the clue", await client.GetStringAsync($"/Scenes/Edit/{payoff}"));
    }

    /// <summary>
    /// Id 0 matches no scene, chapter or project, and each endpoint returns 404. PreviewMove also
    /// returns 404 when only its target chapter is unknown, since the scene itself exists.
    /// </summary>
    [Fact]
    public async Task UnknownScenesChaptersAndProjectsAreNotFound()
    {
        var client = app.Browser();
        var (_, _, chapterId) = await app.CreateChapterInNewProjectAsync(client);
        var sceneId = await app.CreateSceneAsync(client, chapterId, "Real");

        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync("/Scenes/Edit/0")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync("/Scenes/Create?chapterId=0")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync("/Warnings?projectId=0")).StatusCode);
        var preview = await PostFromEditorAsync(client, sceneId, "/Scenes/PreviewMove", new Dictionary<string, string> { ["SceneID"] = sceneId.ToString(), ["TargetChapterID"] = "0" });
        Assert.Equal(HttpStatusCode.NotFound, preview.StatusCode);
    }
}
