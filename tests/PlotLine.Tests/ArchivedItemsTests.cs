/*
 * Exercises the archived-items list end to end over HTTP against the shared test app. Archiving
 * puts an item on the list with its reason, and the filters narrow that list by project and by
 * type. Restoring a chapter also restores its archived book. Deleting forever needs an archived
 * item and its exact name, and then removes everything beneath it. Tests share one app and
 * database through the collection, so each test builds its own uniquely named project and checks
 * only the rows under it.
 */
using Dapper;

namespace PlotLine.Tests;

[Collection(nameof(PlotLineApp))]
public sealed class ArchivedItemsTests(PlotLineApp app)
{
    /// <summary>
    /// Names /ArchivedItems as the page the form belongs to, so every helper below posts as if the
    /// form were submitted from the list.
    /// </summary>
    private static Task<HttpResponseMessage> PostAsync(HttpClient client, string action, Dictionary<string, string> fields) =>
        PlotLineApp.PostFormAsync(client, "/ArchivedItems", action, fields);

    /// <summary>
    /// Characters get their own pages later; here one is written straight to the table.
    /// </summary>
    private async Task<int> CreateCharacterAsync(int projectId, string name)
    {
        // The method opens its own connection and disposes it on return. The insert and
        // LAST_INSERT_ID() run in one command on that same connection, and that is what lets the
        // SELECT return the new row's ID.
        using var connection = app.Database();
        return await connection.QuerySingleAsync<int>("INSERT INTO dbo.Characters (ProjectID, CharacterName) VALUES (@projectId, @name); SELECT LAST_INSERT_ID();", new { projectId, name });
    }

    private static Task<HttpResponseMessage> ArchiveAsync(HttpClient client, string entityType, int entityId, string reason) =>
        PostAsync(client, "/ArchivedItems/Archive", new() { ["entityType"] = entityType, ["entityId"] = entityId.ToString(), ["reason"] = reason });

    /// <summary>
    /// The confirmation text is compared against the item's name, and the test below shows that the
    /// match is case-sensitive.
    /// </summary>
    private static Task<HttpResponseMessage> DeleteForeverAsync(HttpClient client, string entityType, int entityId, string confirmationText) =>
        PostAsync(client, "/ArchivedItems/DeleteForever", new() { ["entityType"] = entityType, ["entityId"] = entityId.ToString(), ["confirmationText"] = confirmationText });

    [Fact]
    public async Task ArchivedItemsAreListedByProjectAndTypeWithArchivedProjectsMarked()
    {
        var client = app.Browser();
        var (projectId, bookId, chapterId) = await app.CreateChapterInNewProjectAsync(client);
        // Archives the chapter first and then its project, so the list holds two different entity
        // types to filter between.
        await PlotLineApp.PostFormAsync(client, $"/Chapters/Details/{chapterId}", $"/Chapters/Archive/{chapterId}?bookId={bookId}", new Dictionary<string, string>());
        await PlotLineApp.PostFormAsync(client, $"/Projects/Details/{projectId}", $"/Projects/Archive/{projectId}", new Dictionary<string, string>());

        var all = await client.GetStringAsync($"/ArchivedItems?projectId={projectId}");
        var chapters = await client.GetStringAsync($"/ArchivedItems?projectId={projectId}&entityType=Chapter");

        Assert.Contains("<td>Project</td>", all);
        // The literal newline and indentation must match the table markup exactly, so reformatting
        // the view breaks this check. The third cell names the chapter's book as Book 1: Dawn.
        Assert.Contains("<td>Chapter</td>\n                    <td>Arrival</td>\n                    <td>Book 1: Dawn</td>", all);
        Assert.DoesNotContain("<td>Project</td>", chapters);
        Assert.Contains("<td>Arrival</td>", chapters);
        // The project selector keeps the archived project as an option, marks it (Archived) and
        // preselects it from the projectId in the query. The hex part matches whatever
        // PlotLineApp.Unique appended to the name.
        Assert.Matches($"<option selected=\"selected\" value=\"{projectId}\">Saga [0-9a-f]+ \\(Archived\\)</option>", all);
        // The type filter also offers Story Assets and Relationships, although nothing of those
        // kinds was archived here.
        Assert.Contains(">Story Assets</option>", all);
        Assert.Contains(">Relationships</option>", all);
    }

    [Fact]
    public async Task AnItemArchivedWithAReasonIsListedWithIt()
    {
        var client = app.Browser();
        var projectId = await app.CreateProjectAsync(client, PlotLineApp.Unique("Saga"));
        var characterId = await CreateCharacterAsync(projectId, "Mara Vell");

        var response = await ArchiveAsync(client, "Character", characterId, "Merged into Tom");

        // The archive post redirects to the list filtered only by entity type, without the
        // project.
        Assert.Equal("/ArchivedItems?entityType=Character", response.Headers.Location!.OriginalString);
        // The columns run in this order: the name, an empty cell, the project name, any non-empty
        // text, and then the reason.
        Assert.Matches("<td>Mara Vell</td>\\s*<td></td>\\s*<td>Saga [0-9a-f]+</td>\\s*<td>[^<]+</td>\\s*<td>Merged into Tom</td>", await client.GetStringAsync($"/ArchivedItems?projectId={projectId}"));
    }

    [Fact]
    public async Task RestoringAChapterOfAnArchivedBookBringsBothBack()
    {
        var client = app.Browser();
        var (projectId, bookId, chapterId) = await app.CreateChapterInNewProjectAsync(client);
        // The chapter is archived first and then its book, so restoring the chapter alone must
        // also bring back the book above it for the book page to list it.
        await ArchiveAsync(client, "Chapter", chapterId, "Rewrite");
        await ArchiveAsync(client, "Book", bookId, "Split the series");

        var response = await PostAsync(client, "/ArchivedItems/Restore", new() { ["entityType"] = "Chapter", ["entityId"] = chapterId.ToString(), ["projectId"] = projectId.ToString() });

        // Posting projectId sends the redirect back to the list for that project.
        Assert.Equal($"/ArchivedItems?projectId={projectId}", response.Headers.Location!.OriginalString);
        // An empty list for the project shows that the book came back too, not just the chapter.
        Assert.Contains("No archived items.", await client.GetStringAsync($"/ArchivedItems?projectId={projectId}"));
        Assert.Contains("Chapter 1: Arrival", await client.GetStringAsync($"/Books/Details/{bookId}"));
    }

    [Fact]
    public async Task DeletingForeverNeedsAnArchivedItemAndItsExactName()
    {
        var client = app.Browser();
        var projectId = await app.CreateProjectAsync(client, PlotLineApp.Unique("Saga"));
        var characterId = await CreateCharacterAsync(projectId, "Mara Vell");
        using var connection = app.Database();
        // Counts the character's row on the test's own connection after each delete attempt.
        Task<int> CountAsync() => connection.ExecuteScalarAsync<int>("SELECT COUNT(*) FROM dbo.Characters WHERE CharacterID = @characterId", new { characterId });

        // On the first attempt the character is still active, so nothing is deleted even though
        // the name is right.
        await DeleteForeverAsync(client, "Character", characterId, "Mara Vell");
        Assert.Contains("Only an archived item can be deleted forever. Nothing was deleted.", await client.GetStringAsync("/ArchivedItems"));
        await ArchiveAsync(client, "Character", characterId, "Cut");
        // On the second attempt the character is archived, but the lower-case name fails the exact
        // match, so the row stays.
        await DeleteForeverAsync(client, "Character", characterId, "mara vell");
        Assert.Contains("Type the exact name &quot;Mara Vell&quot; to delete it forever. Nothing was deleted.", await client.GetStringAsync("/ArchivedItems"));
        Assert.Equal(1, await CountAsync());

        // Only an archived item with its exact name goes through, and the response redirects to
        // the unfiltered list with a notice.
        var response = await DeleteForeverAsync(client, "Character", characterId, "Mara Vell");

        Assert.Equal("/ArchivedItems", response.Headers.Location!.OriginalString);
        Assert.Contains("&quot;Mara Vell&quot; was deleted forever.", await client.GetStringAsync("/ArchivedItems"));
        Assert.Equal(0, await CountAsync());
    }

    [Fact]
    public async Task DeletingAProjectForeverRemovesEverythingUnderIt()
    {
        var client = app.Browser();
        var name = PlotLineApp.Unique("Saga");
        var projectId = await app.CreateProjectAsync(client, name);
        var bookId = await app.CreateBookAsync(client, projectId, "Dawn");
        var chapterId = await app.CreateChapterAsync(client, bookId, "Arrival");
        var first = await app.CreateSceneAsync(client, chapterId, "The clue");
        var second = await app.CreateSceneAsync(client, chapterId, "The reveal");
        var characterId = await CreateCharacterAsync(projectId, "Mara Vell");
        using var connection = app.Database();
        // Links rows across tables: a scene appearance for the character, a dependency from the
        // first scene to the second, and the second scene's POV pointing at the character. The
        // project delete therefore has to clear rows that refer to other rows it also removes.
        await connection.ExecuteAsync(
            @"INSERT INTO dbo.SceneCharacters (SceneID, CharacterID) VALUES (@first, @characterId);
              INSERT INTO dbo.SceneDependencies (ProjectID, SourceSceneID, TargetSceneID, SceneDependencyTypeID) VALUES (@projectId, @first, @second, 1);
              UPDATE dbo.Scenes SET POVCharacterID = @characterId WHERE SceneID = @second;",
            new { projectId, first, second, characterId });
        await PlotLineApp.PostFormAsync(client, $"/Scenarios/Create?projectId={projectId}", "/Scenarios/Create", new Dictionary<string, string> { ["ProjectID"] = projectId.ToString(), ["ScenarioName"] = "What if" });
        await ArchiveAsync(client, "Project", projectId, "Abandoned");

        // The confirmation is the project's full unique name, created above.
        await DeleteForeverAsync(client, "Project", projectId, name);

        // Adds seven counts into one number, so a single leftover row under the project, the
        // chapter or its scenes makes the sum non-zero. The SceneMetricTypes count covers rows
        // keyed by the project that the test never inserts itself.
        Assert.Equal(0, await connection.ExecuteScalarAsync<int>(
            @"SELECT (SELECT COUNT(*) FROM dbo.Projects WHERE ProjectID = @projectId) + (SELECT COUNT(*) FROM dbo.Books WHERE ProjectID = @projectId)
                   + (SELECT COUNT(*) FROM dbo.Chapters WHERE ChapterID = @chapterId) + (SELECT COUNT(*) FROM dbo.Scenes WHERE ChapterID = @chapterId)
                   + (SELECT COUNT(*) FROM dbo.Characters WHERE ProjectID = @projectId) + (SELECT COUNT(*) FROM dbo.Scenarios WHERE ProjectID = @projectId)
                   + (SELECT COUNT(*) FROM dbo.SceneMetricTypes WHERE ProjectID = @projectId)",
            new { projectId, chapterId }));
    }
}
