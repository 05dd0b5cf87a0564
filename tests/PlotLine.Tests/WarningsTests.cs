/*
 * Drives the warnings feature end to end over HTTP against one shared app fixture. Each test
 * builds its own project, book, chapter and scenes through the site, and sometimes seeds rows
 * straight into the database with Dapper. It then runs a validation and reads the rendered HTML.
 * Most tests follow one order: create a fault, validate, mend the data, validate again and check
 * that the warning is retired. Assertions match exact rendered text, including HTML-encoded quotes
 * and dates shown with seconds.
 */
using System.Net;
using System.Text.RegularExpressions;
using Dapper;

namespace PlotLine.Tests;

/// <summary>
/// Puts the class in the xUnit collection named after PlotLineApp, so it shares that fixture
/// instance with other classes in the collection. Because the fixture is shared, every test creates
/// a fresh project so its warnings do not mix with another test's data.
/// </summary>
[Collection(nameof(PlotLineApp))]
public sealed class WarningsTests(PlotLineApp app)
{
    /// <summary>
    /// Posts the project-wide validation from the dashboard page and requires a 200. The returned
    /// body is read by callers as the refreshed dashboard, with the validation summary and the
    /// warning list.
    /// </summary>
    private static async Task<string> ValidateProjectAsync(HttpClient client, int projectId)
    {
        var response = await PlotLineApp.PostFormAsync(client, $"/Warnings?projectId={projectId}", "/Warnings/ValidateProject", new Dictionary<string, string> { ["projectId"] = projectId.ToString() });
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        return await response.Content.ReadAsStringAsync();
    }

    /// <summary>
    /// Posts a per-warning action (Dismiss, Restore, MarkIntentional) and returns the raw response
    /// without a status check, so callers can read the redirect Location header.
    /// </summary>
    private static Task<HttpResponseMessage> OnWarningAsync(HttpClient client, int projectId, string action, string warningId) =>
        PlotLineApp.PostFormAsync(client, $"/Warnings?projectId={projectId}", $"/Warnings/{action}/{warningId}", new Dictionary<string, string> { ["projectId"] = projectId.ToString() });

    /// <summary>
    /// Takes the id from the first Dismiss or Restore link in the page, which is the first warning
    /// row listed. If neither link is present, the failed match yields an empty group value.
    /// </summary>
    private static string WarningId(string dashboard) => Regex.Match(dashboard, "/Warnings/(?:Dismiss|Restore)/(\\d+)").Groups[1].Value;

    /// <summary>
    /// A scene that ends a day before it starts, then an earlier dated scene after it.
    /// </summary>
    private async Task<(int ProjectId, int BookId, int EndsEarly, int Earlier)> TwoFaultyScenesAsync(HttpClient client)
    {
        var (projectId, bookId, chapterId) = await app.CreateChapterInNewProjectAsync(client);
        // Start 2024-03-02 10:00 and end 2024-03-01 10:00, so the end falls exactly one day before
        // the start; the dashboard test shows this counts as High severity.
        var endsEarly = await app.CreateSceneAsync(client, chapterId, "Backwards", new Dictionary<string, string> { ["StartDateTime"] = "2024-03-02T10:00", ["EndDateTime"] = "2024-03-01T10:00" });
        // Created second, so it sits after Backwards in order, yet its 2024-03-01 08:00 start
        // precedes Backwards' 2024-03-02 start; this yields the Medium out-of-date-order warning.
        var earlier = await app.CreateSceneAsync(client, chapterId, "Flashback", new Dictionary<string, string> { ["StartDateTime"] = "2024-03-01T08:00" });
        return (projectId, bookId, endsEarly, earlier);
    }

    [Fact]
    public async Task TheDashboardFiltersWarningsAndCountsThem()
    {
        var client = app.Browser();
        var (projectId, bookId, _, _) = await TwoFaultyScenesAsync(client);
        await ValidateProjectAsync(client, projectId);
        using var connection = app.Database();
        // Severity and type ids are looked up by name, so the filters do not depend on how the
        // lookup tables were numbered.
        var medium = await connection.QuerySingleAsync<int>("SELECT WarningSeverityID FROM dbo.WarningSeverities WHERE SeverityName = 'Medium'");
        var endsBeforeStart = await connection.QuerySingleAsync<int>("SELECT WarningTypeID FROM dbo.WarningTypes WHERE TypeName = 'Scene Ends Before It Starts'");

        // Each request narrows the dashboard by a different filter: book plus entity type,
        // severity alone, and warning type alone.
        var all = await client.GetStringAsync($"/Warnings?projectId={projectId}&bookId={bookId}&entityType=Scene");
        var bySeverity = await client.GetStringAsync($"/Warnings?projectId={projectId}&warningSeverityId={medium}");
        var byType = await client.GetStringAsync($"/Warnings?projectId={projectId}&warningTypeId={endsBeforeStart}");

        // The summary tables count by severity and by type; with both faulty scenes in scope,
        // High, Medium and the out-of-order type each count 1.
        Assert.Contains("<tr><td>High</td><td>1</td></tr>", all);
        Assert.Contains("<tr><td>Medium</td><td>1</td></tr>", all);
        Assert.Contains("<tr><td>Scene Out Of Date Order</td><td>1</td></tr>", all);
        // The Medium filter keeps the out-of-order warning and drops the ends-before-start one,
        // which is High.
        Assert.Contains("before the previous dated scene", bySeverity);
        Assert.DoesNotContain("before it starts (", bySeverity);
        // The type filter shows only the ends-before-start message, with the scene path, both
        // times and encoded quotes.
        Assert.Contains("Dawn / Ch 1 / Scene 1: Backwards&quot; ends (2024-03-01 10:00:00) before it starts (2024-03-02 10:00:00).", byType);
        Assert.DoesNotContain("before the previous dated scene", byType);
    }

    [Fact]
    public async Task ValidatingTheProjectFindsASceneEndingBeforeItStartsAndRetiresItOnceMended()
    {
        var client = app.Browser();
        var (projectId, _, chapterId) = await app.CreateChapterInNewProjectAsync(client);
        var sceneId = await app.CreateSceneAsync(client, chapterId, "Backwards", new Dictionary<string, string> { ["StartDateTime"] = "2024-03-02T10:00", ["EndDateTime"] = "2024-03-01T10:00" });

        var found = await ValidateProjectAsync(client, projectId);
        // The summary reports found, new and resolved separately; the first run finds one warning,
        // and it is new.
        Assert.Matches("Validation found 1 scene warning\\(s\\):\\s+1 new, 0 resolved", found);
        Assert.Contains("Scene Ends Before It Starts", await client.GetStringAsync($"/Scenes/Edit/{sceneId}"));

        // Resends the whole edit form with only EndDateTime changed, to 2024-03-02 11:00, one hour
        // after the start, which removes the fault.
        await PlotLineApp.PostFormAsync(client, $"/Scenes/Edit/{sceneId}", "/Scenes/Save", new Dictionary<string, string>
        {
            ["SceneID"] = sceneId.ToString(),
            ["ChapterID"] = chapterId.ToString(),
            ["SceneTitle"] = "Backwards",
            ["TimeModeID"] = "1",
            ["TimeConfidenceID"] = "1",
            ["RevisionStatusID"] = "1",
            ["StartDateTime"] = "2024-03-02T10:00",
            ["EndDateTime"] = "2024-03-02T11:00"
        });
        var retired = await ValidateProjectAsync(client, projectId);

        // The second run finds nothing and counts the earlier warning as resolved rather than
        // simply dropping it.
        Assert.Matches("Validation found 0 scene warning\\(s\\):\\s+0 new, 1 resolved", retired);
        Assert.Contains("No warnings.", retired);
    }

    [Fact]
    public async Task ValidatingABookFindsADatedSceneOutOfOrderAndRetiresItOnceReordered()
    {
        var client = app.Browser();
        var (projectId, bookId, chapterId) = await app.CreateChapterInNewProjectAsync(client);
        // Later (03-05) is created before Earlier (03-01), so reading order and dates disagree.
        await app.CreateSceneAsync(client, chapterId, "Later", new Dictionary<string, string> { ["StartDateTime"] = "2024-03-05T08:00" });
        var earlier = await app.CreateSceneAsync(client, chapterId, "Earlier", new Dictionary<string, string> { ["StartDateTime"] = "2024-03-01T08:00" });
        var validateBook = new Dictionary<string, string> { ["projectId"] = projectId.ToString(), ["bookId"] = bookId.ToString() };

        // ValidateBook takes both projectId and bookId, and its response page carries the
        // out-of-order message.
        var found = await PlotLineApp.PostFormAsync(client, $"/Warnings?projectId={projectId}", "/Warnings/ValidateBook", validateBook);
        Assert.Contains("Scene &quot;Dawn / Ch 1 / Scene 1: Earlier&quot; starts (2024-03-01 08:00:00) before the previous dated scene &quot;Dawn / Ch 1 / Scene 1: Later&quot;", await found.Content.ReadAsStringAsync());

        // Moving Earlier up one place puts the dated scenes back in date order, so the book
        // revalidation below finds nothing.
        await PlotLineApp.PostFormAsync(client, $"/Chapters/Details/{chapterId}", $"/Scenes/MoveUp/{earlier}?chapterId={chapterId}", new Dictionary<string, string>());
        var retired = await PlotLineApp.PostFormAsync(client, $"/Warnings?projectId={projectId}", "/Warnings/ValidateBook", validateBook);

        Assert.Contains("No warnings.", await retired.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task ValidatingASceneFindsAThreadEventAfterItsResolutionAndRetiresItOnceMended()
    {
        var client = app.Browser();
        var (projectId, _, chapterId) = await app.CreateChapterInNewProjectAsync(client);
        var resolution = await app.CreateSceneAsync(client, chapterId, "Solved");
        var sceneId = await app.CreateSceneAsync(client, chapterId, "Still asking");
        using var connection = app.Database();
        // One batch creates the plot line and then a thread whose ActualResolutionSceneID is
        // Solved. The first LAST_INSERT_ID() feeds the new plot line id to the thread insert, and
        // the final SELECT returns the thread id.
        var threadId = await connection.QuerySingleAsync<int>(
            @"INSERT INTO dbo.PlotLines (ProjectID, PlotLineName, PlotLineTypeID) VALUES (@projectId, 'Mystery', 1);
              INSERT INTO dbo.PlotThreads (PlotLineID, ThreadTitle, ThreadTypeID, ThreadStatusID, ActualResolutionSceneID)
              VALUES (LAST_INSERT_ID(), 'Who lit the lamp', 1, 4, @resolution);
              SELECT LAST_INSERT_ID();", new { projectId, resolution });
        // The event is attached to Still asking, which comes after Solved, so the thread gets an
        // event after it was resolved.
        await connection.ExecuteAsync("INSERT INTO dbo.ThreadEvents (PlotThreadID, SceneID, ThreadEventTypeID, EventTitle) VALUES (@threadId, @sceneId, 5, 'Asked again')", new { threadId, sceneId });
        // With returnToTimeline False, the response is expected to redirect to the dashboard
        // filtered to this scene.
        var validateScene = new Dictionary<string, string> { ["projectId"] = projectId.ToString(), ["sceneId"] = sceneId.ToString(), ["returnToTimeline"] = "False" };

        var response = await PlotLineApp.PostFormAsync(client, $"/Scenes/Edit/{sceneId}", "/Warnings/ValidateScene", validateScene);

        Assert.Equal($"/Warnings?projectId={projectId}&sceneId={sceneId}", response.Headers.Location!.OriginalString);
        Assert.Contains("has the event &quot;Asked again&quot; of the thread &quot;Who lit the lamp&quot;, which was already resolved in &quot;Dawn / Ch 1 / Scene 1: Solved&quot;", await client.GetStringAsync(response.Headers.Location.OriginalString));

        // Making Still asking itself the resolution scene means the event no longer follows the
        // resolution, so the next scene validation retires the warning.
        await connection.ExecuteAsync("UPDATE dbo.PlotThreads SET ActualResolutionSceneID = @sceneId WHERE PlotThreadID = @threadId", new { sceneId, threadId });
        await PlotLineApp.PostFormAsync(client, $"/Scenes/Edit/{sceneId}", "/Warnings/ValidateScene", validateScene);

        // Checked on the scene edit page, which lists that scene's open warnings.
        Assert.DoesNotContain("Thread Event After Resolution", await client.GetStringAsync($"/Scenes/Edit/{sceneId}"));
    }

    [Fact]
    public async Task AnAbruptRelationshipIntensityJumpIsFoundAndRetiredOnceMended()
    {
        var client = app.Browser();
        var (projectId, _, chapterId) = await app.CreateChapterInNewProjectAsync(client);
        var first = await app.CreateSceneAsync(client, chapterId, "Strangers");
        var second = await app.CreateSceneAsync(client, chapterId, "Sworn friends");
        using var connection = app.Database();
        var mara = await connection.QuerySingleAsync<int>("INSERT INTO dbo.Characters (ProjectID, CharacterName) VALUES (@projectId, 'Mara'); SELECT LAST_INSERT_ID();", new { projectId });
        // LAST_INSERT_ID() inside the batch is Tobin's new id, used as CharacterBID; the final
        // SELECT returns the relationship id.
        var relationship = await connection.QuerySingleAsync<int>(
            @"INSERT INTO dbo.Characters (ProjectID, CharacterName) VALUES (@projectId, 'Tobin');
              INSERT INTO dbo.CharacterRelationships (ProjectID, CharacterAID, CharacterBID, RelationshipTypeID) VALUES (@projectId, @mara, LAST_INSERT_ID(), 3);
              SELECT LAST_INSERT_ID();", new { projectId, mara });
        // Intensity 2 in the first scene and 8 in the second. MAX picks the later-inserted row, so
        // the id returned belongs to the 8 event.
        var laterEvent = await connection.QuerySingleAsync<int>(
            @"INSERT INTO dbo.RelationshipEvents (CharacterRelationshipID, SceneID, RelationshipStateID, Intensity) VALUES (@relationship, @first, 1, 2), (@relationship, @second, 3, 8);
              SELECT MAX(RelationshipEventID) FROM dbo.RelationshipEvents WHERE CharacterRelationshipID = @relationship;",
            new { relationship, first, second });

        Assert.Contains("the relationship between Mara and Tobin jumps in intensity from 2 to 8.", await ValidateProjectAsync(client, projectId));

        // Lowering 8 to 5 shrinks the step from 6 to 3, which the next validation no longer
        // reports.
        await connection.ExecuteAsync("UPDATE dbo.RelationshipEvents SET Intensity = 5 WHERE RelationshipEventID = @laterEvent", new { laterEvent });

        Assert.DoesNotContain("jumps in intensity", await ValidateProjectAsync(client, projectId));
    }

    [Fact]
    public async Task ADependencyPutOutOfOrderByAMoveIsWarnedAndRetiredWhenMovedBack()
    {
        var client = app.Browser();
        var (projectId, bookId, chapterId) = await app.CreateChapterInNewProjectAsync(client);
        var later = await app.CreateChapterAsync(client, bookId, "Storm");
        var needed = await app.CreateSceneAsync(client, chapterId, "The wreck");
        var needing = await app.CreateSceneAsync(client, chapterId, "The survivor");
        // Makes The survivor depend on The wreck as a hard dependency; the warning text shows this
        // type as Must Occur Before.
        await PlotLineApp.PostFormAsync(client, $"/Scenes/Edit/{needing}", "/Scenes/AddSceneDependency", new Dictionary<string, string>
        {
            ["ProjectID"] = projectId.ToString(),
            ["CurrentSceneID"] = needing.ToString(),
            ["RelatedSceneID"] = needed.ToString(),
            ["SceneDependencyTypeID"] = "1",
            ["IsHardDependency"] = "true"
        });
        // Moves The wreck to the start of the given chapter; the local function captures the
        // client and the scene id so both moves post the same form.
        Task<HttpResponseMessage> MoveAsync(int chapter) => PlotLineApp.PostFormAsync(client, $"/Scenes/Edit/{needed}", "/Scenes/ConfirmMove", new Dictionary<string, string>
        {
            ["SceneID"] = needed.ToString(),
            ["TargetChapterID"] = chapter.ToString(),
            ["Position"] = "Start"
        });

        // Moving The wreck into the later chapter Storm puts it after The survivor. The dashboard
        // is read right after the move with no explicit validation, so the move itself raises the
        // warning.
        await MoveAsync(later);

        var dashboard = await client.GetStringAsync($"/Warnings?projectId={projectId}");
        // Matches the severity and type cells together with the view's exact line break and
        // indentation, so a markup layout change breaks this assertion.
        Assert.Contains("<td>High</td>\n                        <td>Scene Dependency Out Of Order</td>", dashboard);
        Assert.Contains("Scene &quot;Dawn / Ch 1 / Scene 1: The survivor&quot; needs &quot;Dawn / Ch 1 / Scene 1: The wreck&quot; (Must Occur Before), which now comes after it.", dashboard);

        await MoveAsync(chapterId);

        // Dismissed and intentional warnings are included, so No warnings here proves the warning
        // was resolved by moving back, not just hidden.
        Assert.Contains("No warnings.", await client.GetStringAsync($"/Warnings?projectId={projectId}&includeDismissed=true&includeIntentional=true"));
    }

    [Fact]
    public async Task AWarningIsDismissedMarkedIntentionalAndRestoredAndStaysDismissedAfterRevalidation()
    {
        var client = app.Browser();
        var (projectId, _, _, earlier) = await TwoFaultyScenesAsync(client);
        var dashboard = await ValidateProjectAsync(client, projectId);
        var highId = WarningId(dashboard);
        // The second MarkIntentional link is the second warning row, the Medium flashback one,
        // while highId came from the first row.
        var flashbackId = Regex.Matches(dashboard, "/Warnings/MarkIntentional/(\\d+)")[1].Groups[1].Value;

        var dismissed = await OnWarningAsync(client, projectId, "Dismiss", highId);
        await OnWarningAsync(client, projectId, "MarkIntentional", flashbackId);

        // Dismiss redirects to the unfiltered dashboard for the project.
        Assert.Equal($"/Warnings?projectId={projectId}", dismissed.Headers.Location!.OriginalString);
        // Revalidating does not reopen a dismissed or intentional warning, so the default view
        // stays empty.
        Assert.Contains("No warnings.", await ValidateProjectAsync(client, projectId));
        Assert.Contains("No open warnings for this scene.", await client.GetStringAsync($"/Scenes/Edit/{earlier}"));
        var everything = await client.GetStringAsync($"/Warnings?projectId={projectId}&includeDismissed=true&includeIntentional=true");
        Assert.Contains("<td>Dismissed</td>", everything);
        Assert.Contains("<td>Intentional</td>", everything);

        var restored = await OnWarningAsync(client, projectId, "Restore", highId);

        // Restore redirects to the view that shows dismissed and intentional warnings, with the
        // flags written as True.
        Assert.Equal($"/Warnings?projectId={projectId}&includeDismissed=True&includeIntentional=True", restored.Headers.Location!.OriginalString);
        // After restoring, the warning is open again and offers its Dismiss link on the default
        // dashboard.
        Assert.Contains($"/Warnings/Dismiss/{highId}", await client.GetStringAsync($"/Warnings?projectId={projectId}"));
    }
}
