/*
 * Drives the book pages over HTTP. Book details list chapters in creation order, and a new book
 * shows under its project with its number. Saving an edit changes the title and number, and
 * archiving hides the book from its project. A blank title re-renders the form, and unknown IDs
 * answer 404. Each test makes its own uniquely named project in the shared app.
 */
using System.Net;

namespace PlotLine.Tests;

[Collection(nameof(PlotLineApp))]
public sealed class BooksTests(PlotLineApp app)
{
    [Fact]
    public async Task BookDetailsListChaptersInOrder()
    {
        var client = app.Browser();
        var bookId = await app.CreateBookAsync(client, await app.CreateProjectAsync(client, PlotLineApp.Unique("Saga")), "Dawn");
        await app.CreateChapterAsync(client, bookId, "Arrival");
        await app.CreateChapterAsync(client, bookId, "Departure");

        var details = await client.GetStringAsync($"/Books/Details/{bookId}");

        Assert.Contains("Dawn", details);
        // Arrival was created first, so it must appear above Departure on the book page.
        Assert.True(details.IndexOf("Arrival") < details.IndexOf("Departure"));
    }

    [Fact]
    public async Task CreatingABookPutsItUnderItsProject()
    {
        var client = app.Browser();
        var projectName = PlotLineApp.Unique("Saga");
        var projectId = await app.CreateProjectAsync(client, projectName);

        // The 3 is the book number, and it must show as Book 3 on both the book page and the
        // project page.
        var bookId = await app.CreateBookAsync(client, projectId, "Nightfall", 3);

        var details = await client.GetStringAsync($"/Books/Details/{bookId}");
        Assert.Contains("Book 3", details);
        Assert.Contains(projectName, details);
        Assert.Contains("Book 3: Nightfall", await client.GetStringAsync($"/Projects/Details/{projectId}"));
    }

    [Fact]
    public async Task EditingABookChangesTitleAndNumber()
    {
        var client = app.Browser();
        var projectId = await app.CreateProjectAsync(client, PlotLineApp.Unique("Saga"));
        var bookId = await app.CreateBookAsync(client, projectId, "Draft title");
        Assert.Contains("value=\"Draft title\"", await client.GetStringAsync($"/Books/Edit/{bookId}"));

        // Sends the full form as the edit page would, including the book ID and the project ID.
        // BookNumber is sent as text.
        var response = await PlotLineApp.PostFormAsync(client, $"/Books/Edit/{bookId}", "/Books/Save", new Dictionary<string, string>
        {
            ["BookID"] = bookId.ToString(),
            ["ProjectID"] = projectId.ToString(),
            ["BookTitle"] = "Final title",
            ["BookNumber"] = "4"
        });

        // The save redirects to a URL carrying the same book's ID, so the edit updated this book
        // rather than adding another.
        Assert.Equal(bookId, PlotLineApp.RedirectId(response));
        Assert.Contains("Book 4: Final title", await client.GetStringAsync($"/Projects/Details/{projectId}"));
    }

    [Fact]
    public async Task ArchivingABookTakesItOffItsProject()
    {
        var client = app.Browser();
        var projectId = await app.CreateProjectAsync(client, PlotLineApp.Unique("Saga"));
        var bookId = await app.CreateBookAsync(client, projectId, "Lost volume");

        // The projectId in the action's query string decides where the archive redirects.
        var response = await PlotLineApp.PostFormAsync(client, $"/Books/Details/{bookId}", $"/Books/Archive/{bookId}?projectId={projectId}", new Dictionary<string, string>());

        Assert.Equal($"/Projects/Details/{projectId}", response.Headers.Location!.OriginalString);
        var details = await client.GetStringAsync($"/Projects/Details/{projectId}");
        Assert.DoesNotContain("Lost volume", details);
        Assert.Contains("Book archived.", details);
    }

    [Fact]
    public async Task ABookWithoutATitleComesBackWithTheMessage()
    {
        var client = app.Browser();
        var projectId = await app.CreateProjectAsync(client, PlotLineApp.Unique("Saga"));

        // BookID 0 marks a new book, and the empty title makes the save fail validation.
        var response = await PlotLineApp.PostFormAsync(client, $"/Books/Create?projectId={projectId}", "/Books/Save", new Dictionary<string, string>
        {
            ["BookID"] = "0",
            ["ProjectID"] = projectId.ToString(),
            ["BookTitle"] = "",
            ["BookNumber"] = "1"
        });

        // A failed save answers 200 with the form and its message instead of redirecting.
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        Assert.Contains("The Book title field is required.", await response.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task UnknownBooksAndProjectsAreNotFound()
    {
        var client = app.Browser();

        // These checks rely on no row having ID 0, so every route finds nothing and answers 404,
        // including creating a book under project 0.
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync("/Books/Details/0")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync("/Books/Edit/0")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync("/Books/Create?projectId=0")).StatusCode);
    }
}
