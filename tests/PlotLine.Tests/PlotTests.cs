/*
 * Drives the plot line and plot thread pages of the running app through posted forms, then checks
 * the redirects, the rendered lists and forms, and the saved rows. CreatePlotLineAsync and
 * CreateThreadAsync fill the required fields with fixed defaults that a test can override, post
 * them, check the redirect to the list, and then look up the new id in the database, because these
 * saves redirect to a list rather than to the record. SaveThreadAsync is shared by creating and
 * editing a thread and finds the thread by its title alone, so the tests give threads titles built
 * with PlotLineApp.Unique.
 */
using System.Net;
using Dapper;

namespace PlotLine.Tests;

[Collection(nameof(PlotLineApp))]
public sealed class PlotTests(PlotLineApp app)
{
    /// <summary>
    /// Defaults are a Side Plot at SortOrder 10 with a fixed colour, shown on the timeline; entries
    /// in fields are applied over them.
    /// </summary>
    private async Task<int> CreatePlotLineAsync(HttpClient client, int projectId, string name, IDictionary<string, string>? fields = null)
    {
        var form = new Dictionary<string, string>
        {
            ["PlotLineID"] = "0",
            ["ProjectID"] = projectId.ToString(),
            ["PlotLineName"] = name,
            ["PlotLineTypeID"] = (await app.LookupIdAsync("PlotLineTypes", "PlotLineTypeID", "TypeName", "Side Plot")).ToString(),
            ["SortOrder"] = "10",
            ["Colour"] = "#2f6f63",
            ["IsVisibleOnTimeline"] = "true"
        };
        foreach (var field in fields ?? new Dictionary<string, string>())
        {
            form[field.Key] = field.Value;
        }

        // The redirect carries the project's list URL and no id, so the new row is looked up by
        // project and name; a test must not create two lines with the same name in one project, or
        // QuerySingleAsync throws.
        var response = await PlotLineApp.PostFormAsync(client, $"/PlotLines/Create?projectId={projectId}", "/PlotLines/Save", form);
        Assert.Equal($"/PlotLines?projectId={projectId}", response.Headers.Location!.OriginalString);
        using var connection = app.Database();
        return await connection.QuerySingleAsync<int>("SELECT PlotLineID FROM dbo.PlotLines WHERE ProjectID = @projectId AND PlotLineName = @name", new { projectId, name });
    }

    /// <summary>
    /// Creates a Clue thread with status Planned and importance 7 under the given line, starting
    /// from the Create page with that line in the query string.
    /// </summary>
    private async Task<int> CreateThreadAsync(HttpClient client, int projectId, int plotLineId, string title) =>
        await SaveThreadAsync(client, projectId, $"/PlotThreads/Create?projectId={projectId}&plotLineId={plotLineId}", new Dictionary<string, string>
        {
            ["PlotThreadID"] = "0",
            ["ProjectID"] = projectId.ToString(),
            ["PlotLineID"] = plotLineId.ToString(),
            ["ThreadTitle"] = title,
            ["ThreadTypeID"] = (await app.LookupIdAsync("ThreadTypes", "ThreadTypeID", "TypeName", "Clue")).ToString(),
            ["ThreadStatusID"] = (await app.LookupIdAsync("ThreadStatuses", "ThreadStatusID", "StatusName", "Planned")).ToString(),
            ["Importance"] = "7",
            ["Summary"] = "Who left the letter?"
        }, title);

    /// <summary>
    /// Posts the thread form from formPage, checks the redirect to the project's thread list and
    /// returns the id of the row with this title.
    /// </summary>
    private async Task<int> SaveThreadAsync(HttpClient client, int projectId, string formPage, IDictionary<string, string> fields, string title)
    {
        var response = await PlotLineApp.PostFormAsync(client, formPage, "/PlotThreads/Save", fields);
        Assert.Equal($"/PlotThreads?projectId={projectId}", response.Headers.Location!.OriginalString);
        using var connection = app.Database();
        // The lookup does not filter by project, so a title that is not unique across the whole
        // table makes QuerySingleAsync throw.
        return await connection.QuerySingleAsync<int>("SELECT PlotThreadID FROM dbo.PlotThreads WHERE ThreadTitle = @title", new { title });
    }

    [Fact]
    public async Task CreatingAPlotLineSavesItsChoicesAndListsIt()
    {
        var client = app.Browser();
        var projectId = await app.CreateProjectAsync(client, PlotLineApp.Unique("Saga"));
        var bookId = await app.CreateBookAsync(client, projectId, "Dawn");
        // The war is created first with the default SortOrder 10 and serves as the parent of the
        // next line.
        var parentId = await CreatePlotLineAsync(client, projectId, "The war");
        var mainPlot = await app.LookupIdAsync("PlotLineTypes", "PlotLineTypeID", "TypeName", "Main Plot");

        // Every default is overridden here, including IsVisibleOnTimeline set to "false", so the
        // stored row shows whether each posted choice was kept.
        var lineId = await CreatePlotLineAsync(client, projectId, "The heir", new Dictionary<string, string>
        {
            ["PlotLineTypeID"] = mainPlot.ToString(),
            ["BookID"] = bookId.ToString(),
            ["ParentPlotLineID"] = parentId.ToString(),
            ["Colour"] = "#aa3300",
            ["SortOrder"] = "20",
            ["IsMainPlot"] = "true",
            ["IsVisibleOnTimeline"] = "false"
        });

        var list = await client.GetStringAsync($"/PlotLines?projectId={projectId}");
        // The war (SortOrder 10) must be listed before The heir (SortOrder 20).
        Assert.True(list.IndexOf("The war") < list.IndexOf("The heir"));
        Assert.Contains("#aa3300", list);
        using var connection = app.Database();
        var saved = await connection.QuerySingleAsync<(int? BookID, int? ParentPlotLineID, int PlotLineTypeID, bool IsMainPlot, bool IsVisibleOnTimeline)>(
            "SELECT BookID, ParentPlotLineID, PlotLineTypeID, IsMainPlot, IsVisibleOnTimeline FROM dbo.PlotLines WHERE PlotLineID = @lineId", new { lineId });
        // The tuple compares all five saved columns in one assertion.
        Assert.Equal((bookId, parentId, mainPlot, true, false), saved);
    }

    [Fact]
    public async Task ANewPlotLineStartsAsASidePlotAtTheEnd()
    {
        var client = app.Browser();
        var projectId = await app.CreateProjectAsync(client, PlotLineApp.Unique("Saga"));
        await CreatePlotLineAsync(client, projectId, "First line");

        var form = await client.GetStringAsync($"/PlotLines/Create?projectId={projectId}");

        Assert.Contains("<option selected=\"selected\" value=\"" + await app.LookupIdAsync("PlotLineTypes", "PlotLineTypeID", "TypeName", "Side Plot") + "\">Side Plot</option>", form);
        // After a single line at SortOrder 10, the new form proposes 20, placing the new line
        // after it.
        Assert.Contains("name=\"SortOrder\" value=\"20\"", form);
    }

    [Fact]
    public async Task EditingAPlotLineRenamesItAndOffersOnlyOtherLinesAsParent()
    {
        var client = app.Browser();
        var projectId = await app.CreateProjectAsync(client, PlotLineApp.Unique("Saga"));
        var otherId = await CreatePlotLineAsync(client, projectId, "Other line");
        var lineId = await CreatePlotLineAsync(client, projectId, "Working name");

        var form = await client.GetStringAsync($"/PlotLines/Edit/{lineId}");
        // Other lines of the project are offered as parents, and the line being edited is not.
        Assert.Contains($"<option value=\"{otherId}\">Other line</option>", form);
        Assert.DoesNotContain(">Working name</option>", form);

        // The rename sets SortOrder 5 and posts an empty Colour.
        var response = await PlotLineApp.PostFormAsync(client, $"/PlotLines/Edit/{lineId}", "/PlotLines/Save", new Dictionary<string, string>
        {
            ["PlotLineID"] = lineId.ToString(),
            ["ProjectID"] = projectId.ToString(),
            ["PlotLineName"] = "The betrayal",
            ["PlotLineTypeID"] = (await app.LookupIdAsync("PlotLineTypes", "PlotLineTypeID", "TypeName", "Mystery")).ToString(),
            ["SortOrder"] = "5",
            ["Colour"] = ""
        });

        Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
        var list = await client.GetStringAsync($"/PlotLines?projectId={projectId}");
        // With SortOrder 5, The betrayal now comes before Other line, which keeps 10.
        Assert.True(list.IndexOf("The betrayal") < list.IndexOf("Other line"));
        Assert.Contains("Mystery", list);
        using var connection = app.Database();
        // An empty Colour does not overwrite the stored value, so the colour given at creation is
        // still there.
        Assert.Equal("#2f6f63", await connection.ExecuteScalarAsync<string>("SELECT Colour FROM dbo.PlotLines WHERE PlotLineID = @lineId", new { lineId }));
    }

    [Fact]
    public async Task APlotLineWithoutANameComesBackWithTheMessageAndLists()
    {
        var client = app.Browser();
        var projectId = await app.CreateProjectAsync(client, PlotLineApp.Unique("Saga"));
        await app.CreateBookAsync(client, projectId, "Dawn");
        await CreatePlotLineAsync(client, projectId, "Existing line");

        // A missing name must redisplay the form with a 200 response.
        var response = await PlotLineApp.PostFormAsync(client, $"/PlotLines/Create?projectId={projectId}", "/PlotLines/Save", new Dictionary<string, string>
        {
            ["PlotLineID"] = "0",
            ["ProjectID"] = projectId.ToString(),
            ["PlotLineName"] = "",
            ["PlotLineTypeID"] = (await app.LookupIdAsync("PlotLineTypes", "PlotLineTypeID", "TypeName", "Mystery")).ToString()
        });

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        var page = await response.Content.ReadAsStringAsync();
        Assert.Contains("The Plot line name field is required.", page);
        // The redisplayed form has to reload its dropdowns: plot line types, the project's books
        // labelled by number and title, and the existing lines offered as parents.
        Assert.Contains(">Mystery</option>", page);
        Assert.Contains(">Book 1: Dawn</option>", page);
        Assert.Contains(">Existing line</option>", page);
    }

    [Fact]
    public async Task ArchivingAPlotLineTakesItAndItsThreadsOffTheLists()
    {
        var client = app.Browser();
        var projectId = await app.CreateProjectAsync(client, PlotLineApp.Unique("Saga"));
        var lineId = await CreatePlotLineAsync(client, projectId, "Dropped line");
        await CreateThreadAsync(client, projectId, lineId, PlotLineApp.Unique("Orphaned thread"));

        // The archive post sends an empty form; the first path is the page the button is on.
        var response = await PlotLineApp.PostFormAsync(client, $"/PlotLines?projectId={projectId}", $"/PlotLines/Archive/{lineId}?projectId={projectId}", new Dictionary<string, string>());

        Assert.Equal($"/PlotLines?projectId={projectId}", response.Headers.Location!.OriginalString);
        var list = await client.GetStringAsync($"/PlotLines?projectId={projectId}");
        Assert.Contains("Plot line archived.", list);
        Assert.DoesNotContain("Dropped line", list);
        // The thread created under the line disappears from the thread list together with its
        // line.
        Assert.DoesNotContain("Orphaned thread", await client.GetStringAsync($"/PlotThreads?projectId={projectId}"));
        // Once archived, the line's edit page answers 404.
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync($"/PlotLines/Edit/{lineId}")).StatusCode);
    }

    [Fact]
    public async Task AThreadCreatedFromItsLineHasTheLinePreselectedAndIsListed()
    {
        var client = app.Browser();
        var projectId = await app.CreateProjectAsync(client, PlotLineApp.Unique("Saga"));
        await CreatePlotLineAsync(client, projectId, "First line");
        var lineId = await CreatePlotLineAsync(client, projectId, "Second line");

        // Passing plotLineId preselects that line, even though it is not the first line of the
        // project.
        var form = await client.GetStringAsync($"/PlotThreads/Create?projectId={projectId}&plotLineId={lineId}");
        Assert.Contains($"<option selected=\"selected\" value=\"{lineId}\">Second line</option>", form);
        // The thread type dropdown also offers types besides the Clue the helper uses.
        Assert.Contains(">Question</option>", form);

        var title = PlotLineApp.Unique("The letter");
        await CreateThreadAsync(client, projectId, lineId, title);

        var list = await client.GetStringAsync($"/PlotThreads?projectId={projectId}");
        Assert.Contains(title, list);
        Assert.Contains("Second line", list);
        Assert.Contains("Clue", list);
    }

    [Fact]
    public async Task EditingAThreadSavesItsStatusAndScenes()
    {
        var client = app.Browser();
        var projectId = await app.CreateProjectAsync(client, PlotLineApp.Unique("Saga"));
        var chapterId = await app.CreateChapterAsync(client, await app.CreateBookAsync(client, projectId, "Dawn"), "Arrival");
        var lineId = await CreatePlotLineAsync(client, projectId, "Mystery line");
        var threadId = await CreateThreadAsync(client, projectId, lineId, PlotLineApp.Unique("The letter"));
        int sceneId;
        using (var connection = app.Database())
        {
            // The scene row is written straight to the table with SceneNumber 2, so the label
            // checked below shows 2.
            sceneId = await connection.QuerySingleAsync<int>(
                @"INSERT INTO dbo.Scenes (ChapterID, SceneNumber, SortOrder, SceneTitle, TimeModeID, TimeConfidenceID, RevisionStatusID)
                  VALUES (@chapterId, 2, 1, 'The reading', 1, 1, 1) RETURNING SceneID", new { chapterId });
        }

        var resolved = await app.LookupIdAsync("ThreadStatuses", "ThreadStatusID", "StatusName", "Resolved");
        var title = PlotLineApp.Unique("The burned letter");
        // The edit changes the title, type, status and importance, and sets the same scene as both
        // the introduction and the actual resolution.
        await SaveThreadAsync(client, projectId, $"/PlotThreads/Edit/{threadId}", new Dictionary<string, string>
        {
            ["PlotThreadID"] = threadId.ToString(),
            ["ProjectID"] = projectId.ToString(),
            ["PlotLineID"] = lineId.ToString(),
            ["ThreadTitle"] = title,
            ["ThreadTypeID"] = (await app.LookupIdAsync("ThreadTypes", "ThreadTypeID", "TypeName", "Promise")).ToString(),
            ["ThreadStatusID"] = resolved.ToString(),
            ["Importance"] = "9",
            ["IntroducedSceneID"] = sceneId.ToString(),
            ["ActualResolutionSceneID"] = sceneId.ToString()
        }, title);

        var form = await client.GetStringAsync($"/PlotThreads/Edit/{threadId}");
        Assert.Contains($"<option selected=\"selected\" value=\"{resolved}\">Resolved</option>", form);
        // Scenes are labelled by book name, chapter number and scene number with title, which here
        // gives "Dawn / Ch 1 / Scene 2: The reading".
        Assert.Contains($"<option selected=\"selected\" value=\"{sceneId}\">Dawn / Ch 1 / Scene 2: The reading</option>", form);
        Assert.Contains("name=\"Importance\" value=\"9\"", form);
    }

    [Fact]
    public async Task ArchivingAThreadTakesItOffTheList()
    {
        var client = app.Browser();
        var projectId = await app.CreateProjectAsync(client, PlotLineApp.Unique("Saga"));
        var title = PlotLineApp.Unique("Dropped thread");
        var threadId = await CreateThreadAsync(client, projectId, await CreatePlotLineAsync(client, projectId, "Line"), title);

        // The archive post sends an empty form; projectId sets the redirect target.
        var response = await PlotLineApp.PostFormAsync(client, $"/PlotThreads?projectId={projectId}", $"/PlotThreads/Archive/{threadId}?projectId={projectId}", new Dictionary<string, string>());

        Assert.Equal($"/PlotThreads?projectId={projectId}", response.Headers.Location!.OriginalString);
        var list = await client.GetStringAsync($"/PlotThreads?projectId={projectId}");
        Assert.Contains("Plot thread archived.", list);
        Assert.DoesNotContain(title, list);
    }

    [Fact]
    public async Task AThreadWithoutATitleOrLineComesBackWithMessagesAndLists()
    {
        var client = app.Browser();
        var projectId = await app.CreateProjectAsync(client, PlotLineApp.Unique("Saga"));
        await CreatePlotLineAsync(client, projectId, "Only line");

        // Both the title and the line are left empty, so the save must be refused.
        var response = await PlotLineApp.PostFormAsync(client, $"/PlotThreads/Create?projectId={projectId}", "/PlotThreads/Save", new Dictionary<string, string>
        {
            ["PlotThreadID"] = "0",
            ["ProjectID"] = projectId.ToString(),
            ["PlotLineID"] = "",
            ["ThreadTitle"] = "",
            ["ThreadTypeID"] = (await app.LookupIdAsync("ThreadTypes", "ThreadTypeID", "TypeName", "Clue")).ToString(),
            ["ThreadStatusID"] = (await app.LookupIdAsync("ThreadStatuses", "ThreadStatusID", "StatusName", "Planned")).ToString(),
            ["Importance"] = "5"
        });

        // A 200 response with the form body, rather than a redirect, shows that nothing was saved.
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        var page = await response.Content.ReadAsStringAsync();
        Assert.Contains("The Thread title field is required.", page);
        Assert.Contains(">Only line</option>", page);
        // The redisplayed form must reload the project's plot lines and its lookup lists, such as
        // the one offering Payoff Setup.
        Assert.Contains(">Payoff Setup</option>", page);
    }

    [Fact]
    public async Task UnknownProjectsLinesAndThreadsAreNotFound()
    {
        var client = app.Browser();

        // Id 0 stands for a project, plot line or thread that does not exist, and every list,
        // create and edit route must answer 404 for it.
        foreach (var path in new[] { "/PlotLines?projectId=0", "/PlotLines/Create?projectId=0", "/PlotLines/Edit/0", "/PlotThreads?projectId=0", "/PlotThreads/Create?projectId=0", "/PlotThreads/Edit/0" })
        {
            Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync(path)).StatusCode);
        }
    }
}
