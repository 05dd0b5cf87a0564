/*
 * Drives the chapter pages over HTTP and checks the database with Dapper. Chapter details list
 * active scenes by sort order, and creating or editing a chapter stores the chosen revision
 * status. Archiving hides a chapter from its book. A blank title re-renders the form with its
 * statuses and book heading, and unknown IDs answer 404. Each test starts from a new uniquely
 * named project holding one book titled Dawn.
 */
using System.Net;
using Dapper;

namespace PlotLine.Tests;

[Collection(nameof(PlotLineApp))]
public sealed class ChaptersTests(PlotLineApp app)
{
    /// <summary>
    /// Creates a new uniquely named project with one book, for tests that only need a book to add
    /// chapters to.
    /// </summary>
    private async Task<int> NewBookAsync(HttpClient client) =>
        await app.CreateBookAsync(client, await app.CreateProjectAsync(client, PlotLineApp.Unique("Saga")), "Dawn");

    [Fact]
    public async Task ChapterDetailsListActiveScenesInOrder()
    {
        var client = app.Browser();
        var chapterId = await app.CreateChapterAsync(client, await NewBookAsync(client), "Arrival");
        // The block closes this connection before the page request below.
        using (var connection = app.Database())
        {
            // Scenes get their own pages later; here they are written straight to the table.
            await connection.ExecuteAsync(
                @"INSERT INTO dbo.Scenes (ChapterID, SceneNumber, SortOrder, SceneTitle, TimeModeID, TimeConfidenceID, RevisionStatusID, IsArchived)
                  SELECT @chapterId, s.Number, s.SortOrder, s.Title, 1, 1, 1, s.Archived
                  FROM (SELECT 2 AS Number, 2 AS SortOrder, 'At the gate' AS Title, 0 AS Archived
                        UNION ALL SELECT 1, 1, 'On the road', 0
                        UNION ALL SELECT 3, 3, 'Cut scene', 1) s",
                new { chapterId });
        }

        var details = await client.GetStringAsync($"/Chapters/Details/{chapterId}");

        // Scene 1 must appear above Scene 2 even though it was inserted second.
        Assert.True(details.IndexOf("Scene 1: On the road") < details.IndexOf("Scene 2: At the gate"));
        Assert.DoesNotContain("Cut scene", details);
    }

    [Fact]
    public async Task CreatingAChapterSavesItsRevisionStatus()
    {
        var client = app.Browser();
        var bookId = await NewBookAsync(client);
        // The create form lists the revision statuses before anything is saved.
        Assert.Contains(">Outlined</option>", await client.GetStringAsync($"/Chapters/Create?bookId={bookId}"));

        var chapterId = await app.CreateChapterAsync(client, bookId, "Arrival", "Drafted");

        Assert.Contains("Arrival", await client.GetStringAsync($"/Chapters/Details/{chapterId}"));
        using var connection = app.Database();
        // Compares IDs looked up by status name, so the test does not depend on which number
        // Drafted has.
        Assert.Equal(await app.RevisionStatusIdAsync("Drafted"), await connection.ExecuteScalarAsync<int>("SELECT RevisionStatusID FROM dbo.Chapters WHERE ChapterID = @chapterId", new { chapterId }));
    }

    [Fact]
    public async Task EditingAChapterChangesTitleAndStatus()
    {
        var client = app.Browser();
        var bookId = await NewBookAsync(client);
        var chapterId = await app.CreateChapterAsync(client, bookId, "Working title");
        var revised = await app.RevisionStatusIdAsync("Revised");

        // ChapterNumber 2.5 shows that chapters take fractional numbers, and the book page shows
        // it as Chapter 2.5.
        var response = await PlotLineApp.PostFormAsync(client, $"/Chapters/Edit/{chapterId}", "/Chapters/Save", new Dictionary<string, string>
        {
            ["ChapterID"] = chapterId.ToString(),
            ["BookID"] = bookId.ToString(),
            ["ChapterNumber"] = "2.5",
            ["ChapterTitle"] = "Interlude",
            ["RevisionStatusID"] = revised.ToString()
        });

        Assert.Equal(chapterId, PlotLineApp.RedirectId(response));
        Assert.Contains("Chapter 2.5: Interlude", await client.GetStringAsync($"/Books/Details/{bookId}"));
        // The edit form reselects the saved status.
        Assert.Contains($"<option selected=\"selected\" value=\"{revised}\">Revised</option>", await client.GetStringAsync($"/Chapters/Edit/{chapterId}"));
    }

    [Fact]
    public async Task ArchivingAChapterTakesItOffItsBook()
    {
        var client = app.Browser();
        var bookId = await NewBookAsync(client);
        var chapterId = await app.CreateChapterAsync(client, bookId, "Dropped chapter");

        // The bookId in the query string decides where the archive redirects.
        var response = await PlotLineApp.PostFormAsync(client, $"/Chapters/Details/{chapterId}", $"/Chapters/Archive/{chapterId}?bookId={bookId}", new Dictionary<string, string>());

        Assert.Equal($"/Books/Details/{bookId}", response.Headers.Location!.OriginalString);
        var details = await client.GetStringAsync($"/Books/Details/{bookId}");
        Assert.DoesNotContain("Dropped chapter", details);
        Assert.Contains("Chapter archived.", details);
    }

    [Fact]
    public async Task AChapterWithoutATitleComesBackWithTheMessageAndStatuses()
    {
        var client = app.Browser();
        var bookId = await NewBookAsync(client);

        // ChapterID 0 marks a new chapter. Polished is chosen so that the re-rendered form can be
        // checked for keeping the status list.
        var response = await PlotLineApp.PostFormAsync(client, $"/Chapters/Create?bookId={bookId}", "/Chapters/Save", new Dictionary<string, string>
        {
            ["ChapterID"] = "0",
            ["BookID"] = bookId.ToString(),
            ["ChapterNumber"] = "1",
            ["ChapterTitle"] = "",
            ["RevisionStatusID"] = (await app.RevisionStatusIdAsync("Polished")).ToString()
        });

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        var page = await response.Content.ReadAsStringAsync();
        Assert.Contains("The Chapter title field is required.", page);
        // After a failed save, the status options and the book heading are rebuilt rather than
        // lost. CreateBookAsync without a number gave Book 1.
        Assert.Contains(">Polished</option>", page);
        Assert.Contains("Book 1: Dawn", page);
    }

    [Fact]
    public async Task UnknownChaptersAndBooksAreNotFound()
    {
        var client = app.Browser();

        // No chapter or book has ID 0 here, so details, edit, and create under book 0 all answer
        // 404.
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync("/Chapters/Details/0")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync("/Chapters/Edit/0")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync("/Chapters/Create?bookId=0")).StatusCode);
    }
}
