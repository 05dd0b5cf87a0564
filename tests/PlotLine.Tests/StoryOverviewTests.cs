/*
 * Checks the writer-facing summary pages by seeding rows, fetching the pages over HTTP, and
 * asserting on HTML fragments or downloaded files. ExecuteAsync runs one-off SQL for data that
 * other pages would write. Section cuts a page down to the part under one h2 heading, so an
 * assertion cannot pass because of matching text elsewhere on the page. Most tests start from a
 * project, book and chapter created by the fixture. The export theory substitutes the created ids
 * into a URL template and then follows the export link that page renders.
 */
using System.Net;
using System.Text.RegularExpressions;
using Dapper;

namespace PlotLine.Tests;

/// <summary>
/// The writer dashboard and chapter workflow, analytics, the story bible, the acceptance checklist
/// and the exports. Workflow, note and goal rows that other pages write are inserted straight into
/// their tables.
/// </summary>
[Collection(nameof(PlotLineApp))]
public sealed class StoryOverviewTests(PlotLineApp app)
{
    /// <summary>
    /// Opens and disposes a connection on every call, so each batch stands alone and nothing is
    /// held open between the steps of a test.
    /// </summary>
    private async Task ExecuteAsync(string sql, object parameters)
    {
        using var connection = app.Database();
        await connection.ExecuteAsync(sql, parameters);
    }

    /// <summary>
    /// The part of a page from an h2 heading up to the next one.
    /// </summary>
    private static string Section(string page, string heading)
    {
        // Ordinal search matches the heading text exactly in any culture. Only the start of the
        // heading is matched, so it may carry more text. A missing heading leaves start at -1, the
        // slice below throws, and the calling test fails.
        var start = page.IndexOf($"<h2>{heading}", StringComparison.Ordinal);
        // The search begins 4 characters on, just past this section's own "<h2>", so the next
        // heading is found. For example, a heading at 100 searches from 104.
        var end = page.IndexOf("<h2>", start + 4, StringComparison.Ordinal);
        // With no later heading, the section runs to the end of the page.
        return end < 0 ? page[start..] : page[start..end];
    }

    [Fact]
    public async Task EachDashboardQueuePicksTheSceneItsWorkflowPutsThereAndTheLayoutLinksToIt()
    {
        var client = app.Browser();
        var (projectId, _, chapterId) = await app.CreateChapterInNewProjectAsync(client);
        // Five scenes are created, and the fifth, Untouched, gets no workflow row.
        var ids = await app.CreateScenesAsync(chapterId, "Underway", "Stuck", "Rough", "Nearly", "Untouched");
        // Each row is built to suit one queue. Underway is drafting and was worked on, Stuck is
        // blocked, Rough is ready for revision only, and Nearly is ready for both revision and
        // polish.
        await ExecuteAsync(
            @"INSERT INTO dbo.SceneWorkflows (SceneID, DraftStatus, LastWorkedOn, IsBlocked, BlockedReason, ReadyForRevision, ReadyForPolish) VALUES
              (@a, 'Drafting', NOW(), 0, NULL, 0, 0), (@b, 'Drafting', NULL, 1, 'Needs research', 0, 0),
              (@c, 'Drafted', NULL, 0, NULL, 1, 0), (@d, 'Revised', NULL, 0, NULL, 1, 1)",
            new { a = ids[0], b = ids[1], c = ids[2], d = ids[3] });

        var page = await client.GetStringAsync($"/Writer?projectId={projectId}");

        Assert.Contains("<a href=\"/Writer\">Writer dashboard</a>", page);
        // Each queue is paired with the one scene title expected in it.
        foreach (var (heading, title) in new[] { ("Continue writing", "Underway"), ("Needs attention", "Stuck"), ("Revision queue", "Rough"), ("Polishing queue", "Nearly") })
        {
            var queue = Section(page, heading);
            // Exactly one scene edit link per queue, so Nearly, which is also ready for revision,
            // must not appear in the revision queue too.
            Assert.Single(Regex.Matches(queue, "href=\"/Scenes/Edit/"));
            Assert.Contains($": {title}</a>", queue);
        }
        // A blocked scene shows its reason next to the word Blocked.
        Assert.Contains("<td>Blocked: Needs research</td>", page);
        // None of the five scenes has a POV character, so the count is 5, and it is read only from
        // the reminders section.
        Assert.Contains("5 scene(s) without a POV character", Section(page, "Story-health reminders"));
    }

    [Fact]
    public async Task TheChapterWorkflowShowsEachScenesWorkflowAndTheChapterPageLinksToIt()
    {
        var client = app.Browser();
        var (_, _, chapterId) = await app.CreateChapterInNewProjectAsync(client);
        var sceneId = await app.CreateSceneAsync(client, chapterId, "Landing");
        // Word counts of 1200 actual and 3000 estimated, plus one open checklist item, give the
        // workflow table something to show.
        await ExecuteAsync(
            @"INSERT INTO dbo.SceneWorkflows (SceneID, DraftStatus, ActualWordCount, EstimatedWordCount, ReadyForRevision) VALUES (@sceneId, 'Drafted', 1200, 3000, 1);
              INSERT INTO dbo.SceneChecklistItems (SceneID, ItemText) VALUES (@sceneId, 'Describe the fog')",
            new { sceneId });

        // The chapter page must link to that chapter's workflow page.
        Assert.Contains($"href=\"/Writer/Chapter/{chapterId}\"", await client.GetStringAsync($"/Chapters/Details/{chapterId}"));
        var page = await client.GetStringAsync($"/Writer/Chapter/{chapterId}");

        Assert.Contains("Scene 1: Landing</a></td>", page);
        // The embedded newline and spaces tie this assertion to the exact indentation between the
        // two table cells.
        Assert.Contains("<td>Drafted</td>\n                        <td>1200 of 3000</td>", page);
        // ReadyForRevision set to 1 is shown as revision.
        Assert.Contains("<td>revision</td>", page);
        // No goal has been saved for this chapter, so the goal summary box is empty.
        Assert.Contains("<textarea id=\"GoalSummary\" name=\"GoalSummary\"></textarea>", page);
    }

    [Fact]
    public async Task SavingAChaptersGoalsTwiceKeepsTheLatestOnItsWorkflowPage()
    {
        var client = app.Browser();
        var (_, _, chapterId) = await app.CreateChapterInNewProjectAsync(client);
        var goal = new Dictionary<string, string>
        {
            ["ChapterID"] = chapterId.ToString(),
            ["GoalSummary"] = "Reach the harbour",
            ["EmotionalGoal"] = "Dread",
            ["ReaderTakeaway"] = "The fog hides something",
            ["MustInclude"] = "The lamp",
            ["RisksOrConcerns"] = "Too slow"
        };

        // The first save's response is kept to check where it redirects.
        var saved = await PlotLineApp.PostFormAsync(client, $"/Writer/Chapter/{chapterId}", "/Writer/SaveChapterGoal", goal);
        // Only the summary changes between the two posts; every other field is sent again
        // unchanged.
        goal["GoalSummary"] = "Reach the lighthouse";
        await PlotLineApp.PostFormAsync(client, $"/Writer/Chapter/{chapterId}", "/Writer/SaveChapterGoal", goal);
        var page = await client.GetStringAsync($"/Writer/Chapter/{chapterId}");

        Assert.Equal($"/Writer/Chapter/{chapterId}", saved.Headers.Location!.OriginalString);
        // The page shows the second summary, and the fields that were not changed keep their
        // posted values.
        Assert.Contains(">Reach the lighthouse</textarea>", page);
        Assert.Contains(">The fog hides something</textarea>", page);
        Assert.Contains(">Too slow</textarea>", page);
    }

    [Fact]
    public async Task AnalyticsNarrowedToAChapterRangeLeavesOtherScenesOutAndNotesALongIntenseRun()
    {
        var client = app.Browser();
        var (projectId, bookId, chapterOne) = await app.CreateChapterInNewProjectAsync(client);
        // The new chapter is forced to number 2, so the range filter below selects this chapter
        // alone.
        var chapterTwo = await app.CreateChapterAsync(client, bookId, "Storm");
        await ExecuteAsync("UPDATE dbo.Chapters SET ChapterNumber = 2 WHERE ChapterID = @chapterTwo", new { chapterTwo });
        await app.CreateScenesAsync(chapterOne, "Calm");
        // One quiet scene in chapter one and six scenes in chapter two.
        await app.CreateScenesAsync(chapterTwo, "Gust", "Squall", "Gale", "Wreck", "Flood", "Surge");
        // Each chapter-two scene gets value 9 for the project's Tension metric, so the six form an
        // unbroken high run.
        await ExecuteAsync(
            @"INSERT INTO dbo.SceneMetricValues (SceneID, MetricTypeID, Value)
              SELECT s.SceneID, m.MetricTypeID, 9 FROM dbo.Scenes s JOIN dbo.SceneMetricTypes m ON m.ProjectID = @projectId AND m.MetricName = 'Tension'
              WHERE s.ChapterID = @chapterTwo",
            new { projectId, chapterTwo });

        var all = await client.GetStringAsync($"/Analytics?projectId={projectId}");
        var narrowed = await client.GetStringAsync($"/Analytics?projectId={projectId}&startChapterNumber=2&endChapterNumber=2");

        Assert.Contains("Scene 1: Calm</a>", all);
        // Narrowing to chapters 2 to 2 removes the chapter-one scene entirely.
        Assert.DoesNotContain("Calm", narrowed);
        // Surge has neither a purpose nor a POV character, so both gaps are listed against it.
        Assert.Contains("Dawn / Ch 2 / Scene 6: Surge</a>: no purpose, no POV character", narrowed);
        // All six chapter-two scenes sit at 9, so the whole run from Ch 2 Scene 1 to Ch 2 Scene 6
        // is reported as one possible pacing issue.
        Assert.Contains("<strong>Tension</strong>, Ch 2 Scene 1 to Ch 2 Scene 6 (9, 9, 9, 9, 9, 9): Possible pacing issue", narrowed);
        // Each chart point carries a title with its chapter, its scene and its value.
        Assert.Contains("<title>Ch 2 Scene 6: 9</title>", narrowed);
    }

    [Fact]
    public async Task TheStoryBibleSummarisesTheProjectAndFindsASceneByAWordOfItsSummary()
    {
        var client = app.Browser();
        var (projectId, _, chapterId) = await app.CreateChapterInNewProjectAsync(client);
        await app.CreateCharacterAsync(client, projectId, "Mara Vell");
        // Twelve random hex characters give a search word that only this scene's summary contains.
        var word = Guid.NewGuid().ToString("N")[..12];
        await app.CreateSceneAsync(client, chapterId, "Harbour", new Dictionary<string, string> { ["Summary"] = $"The {word} rolls in" });

        // An empty q counts as no search, so no results section is rendered.
        var bible = await client.GetStringAsync($"/StoryBible?projectId={projectId}&q=");
        var found = await client.GetStringAsync($"/StoryBible?projectId={projectId}&q={word}");

        // The character's row shows 0 in its second cell, since the character was never placed in
        // a scene.
        Assert.Contains("<tr><td>Mara Vell</td><td>0</td>", bible);
        Assert.Contains("Chapter 1, scene 1: Harbour", bible);
        Assert.DoesNotContain("Search results", bible);
        Assert.Contains($"<strong>Scene:</strong> Dawn / Ch 1 / Scene 1: Harbour <span class=\"muted\">The {word} rolls in</span>", Section(found, "Search results"));
        // Prefixing the word with x makes a term found nowhere.
        Assert.Contains("Nothing found.", await client.GetStringAsync($"/StoryBible?projectId={projectId}&q=x{word}"));
    }

    [Fact]
    public async Task AnAcceptanceItemPassesOnceItsRowsExistAndTheProjectPageLinksToEachArea()
    {
        var client = app.Browser();
        var projectId = await app.CreateProjectAsync(client, PlotLineApp.Unique("Saga"));

        var before = await client.GetStringAsync($"/Acceptance/Phase1?projectId={projectId}");
        await app.CreateBookAsync(client, projectId, "Dawn");
        var after = await client.GetStringAsync($"/Acceptance/Phase1?projectId={projectId}");

        // Before any book exists the Books item is not yet passed, and its detail shows the count
        // of active books.
        Assert.Contains("<td>Books</td><td>Not yet</td><td>0 active book(s)</td>", before);
        // One created book is enough to pass the Books item.
        Assert.Contains("<td>Books</td><td>Passed</td><td>1 active book(s)</td>", after);
        // The Chapters item is still not passed, so each item is judged on its own rows.
        Assert.Contains("<td>Chapters</td><td>Not yet</td>", after);
        // Without a project id the checklist page still answers OK rather than an error.
        Assert.Equal(HttpStatusCode.OK, (await client.GetAsync("/Acceptance/Phase1")).StatusCode);
        var projectPage = await client.GetStringAsync($"/Projects/Details/{projectId}");
        // The project page must link to each of the four areas with this project's id.
        foreach (var area in new[] { "/Writer?projectId=", "/Analytics?projectId=", "/StoryBible?projectId=", "/Acceptance/Phase1?projectId=" })
        {
            Assert.Contains($"href=\"{area}{projectId}\"", projectPage);
        }
    }

    /// <summary>
    /// Follows the export link of the given format on the page that offers it, and reads the
    /// download.
    /// </summary>
    [Theory]
    [InlineData("StoryBible", "/StoryBible?projectId={project}", "md", "- Mara Vell: 1 scenes; first Dawn / Ch 1 / Scene 1: Harbour")]
    [InlineData("NarrativeTimeline", "/StoryBible?projectId={project}", "txt", "- Chapter 1, Scene 1: Harbour\n  POV: Not set; Location: Not set; Status: Planned\n  Fog rolls in")]
    [InlineData("ResearchPack", "/StoryBible?projectId={project}", "md", "- Dawn / Ch 1 / Scene 1: Research note - Tides\n  Check the tide tables")]
    [InlineData("SearchResults", "/StoryBible?projectId={project}&q=fog", "txt", "Scene\n- Dawn / Ch 1 / Scene 1: Harbour: Fog rolls in")]
    [InlineData("CharacterReference", "/Characters/Details/{character}", "html", "<li>Appearance: Dawn / Ch 1 / Scene 1: Harbour (Main Participant)</li>")]
    [InlineData("SceneBrief", "/Scenes/Edit/{scene}", "md", "### Characters\n- Mara Vell [Main Participant]")]
    [InlineData("WriterSessionBrief", "/Scenes/Edit/{scene}", "txt", "Open checklist\n- Light the lamp")]
    [InlineData("ChapterBrief", "/Chapters/Details/{chapter}", "md", "### Goal\nReach the harbour")]
    public async Task EachExportDownloadsFromItsPage(string action, string page, string format, string expected)
    {
        var client = app.Browser();
        var (projectId, _, chapterId) = await app.CreateChapterInNewProjectAsync(client);
        var sceneId = await app.CreateSceneAsync(client, chapterId, "Harbour", new Dictionary<string, string> { ["Summary"] = "Fog rolls in" });
        var characterId = await app.CreateCharacterAsync(client, projectId, "Mara Vell");
        // Seeds a scene role, a research note, a checklist item and a chapter goal, so each export
        // in the theory has content to show.
        await ExecuteAsync(
            @"INSERT INTO dbo.SceneCharacters (SceneID, CharacterID, RoleInSceneTypeID)
              SELECT @sceneId, @characterId, t.CharacterRoleInSceneTypeID FROM dbo.CharacterRoleInSceneTypes t WHERE t.TypeName = 'Main Participant';
              INSERT INTO dbo.SceneNotes (SceneID, SceneNoteTypeID, NoteTitle, NoteText)
              SELECT @sceneId, t.SceneNoteTypeID, 'Tides', 'Check the tide tables' FROM dbo.SceneNoteTypes t WHERE t.TypeName = 'Research';
              INSERT INTO dbo.SceneChecklistItems (SceneID, ItemText) VALUES (@sceneId, 'Light the lamp');
              INSERT INTO dbo.ChapterGoals (ChapterID, GoalSummary) VALUES (@chapterId, 'Reach the harbour')",
            new { sceneId, characterId, chapterId });
        // Every placeholder is replaced, and each template uses only the ones it needs.
        var pageUrl = page.Replace("{project}", projectId.ToString()).Replace("{scene}", sceneId.ToString())
            .Replace("{chapter}", chapterId.ToString()).Replace("{character}", characterId.ToString());

        // Finds the export link for this action whose query ends in the wanted format, and group 1
        // captures the href. With no matching link the value is an empty string.
        var link = Regex.Match(await client.GetStringAsync(pageUrl), $"href=\"(/Export/{action}\\?[^\"]*format={format})\"").Groups[1].Value;
        // The rendered href encodes the & between query parameters as &amp;, so it is decoded
        // before the request.
        var download = await client.GetAsync(WebUtility.HtmlDecode(link));

        Assert.Equal(HttpStatusCode.OK, download.StatusCode);
        // The download's file name must end in the requested format, for example .md.
        Assert.EndsWith("." + format, download.Content.Headers.ContentDisposition!.FileName);
        Assert.Contains(expected, await download.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task TheThreeFormatsDownloadAsHtmlMarkdownAndText()
    {
        var client = app.Browser();
        var projectId = await app.CreateProjectAsync(client, PlotLineApp.Unique("Saga"));
        // Each entry pairs the media type with the file name of one download.
        var downloads = new List<string>();
        foreach (var format in new[] { "html", "md", "txt" })
        {
            var response = await client.GetAsync($"/Export/StoryBible?projectId={projectId}&format={format}");
            downloads.Add($"{response.Content.Headers.ContentType!.MediaType} {response.Content.Headers.ContentDisposition!.FileName}");
        }

        // Entries follow the loop's order: html, then md, then txt.
        Assert.Equal(new[] { "text/html story-bible.html", "text/markdown story-bible.md", "text/plain story-bible.txt" }, downloads);
    }

    [Fact]
    public async Task UnknownIdsAreNotFound()
    {
        var client = app.Browser();
        // Id 0 matches nothing, whether it arrives as a route value or as a query parameter.
        foreach (var url in new[] { "/Writer/Chapter/0", "/Analytics?projectId=0", "/StoryBible?projectId=0", "/Export/StoryBible?projectId=0", "/Export/CharacterReference?characterId=0", "/Export/SceneBrief?sceneId=0", "/Export/ChapterBrief?chapterId=0" })
        {
            Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync(url)).StatusCode);
        }
    }
}
