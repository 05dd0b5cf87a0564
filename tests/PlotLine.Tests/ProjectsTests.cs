/*
 * Exercises the project pages end to end: creating with a genre preset, editing, listing books,
 * archiving, and the not-found and validation paths. Direct queries confirm the metrics a preset
 * writes. Every project name goes through Unique, so rows left in the shared database by other
 * tests cannot match the assertions.
 */
using System.Net;
using Dapper;

namespace PlotLine.Tests;

/// <summary>
/// Shares the collection fixture with the other page tests and does not run alongside them.
/// </summary>
[Collection(nameof(PlotLineApp))]
public sealed class ProjectsTests(PlotLineApp app)
{
    [Fact]
    public async Task ProjectListShowsActiveProjects()
    {
        var client = app.Browser();
        var name = PlotLineApp.Unique("Listed");
        await app.CreateProjectAsync(client, name);

        Assert.Contains(name, await client.GetStringAsync("/"));
    }

    [Fact]
    public async Task CreatingAProjectWithAPresetGivesItThePresetsMetrics()
    {
        var client = app.Browser();
        var form = await client.GetStringAsync("/Projects/Create");
        // With no preset chosen, the create form preselects Custom.
        Assert.Contains("<option selected=\"selected\" value=\"Custom\">", form);

        var name = PlotLineApp.Unique("Thriller series");
        // The Thriller preset writes Danger and Tension among its metrics.
        var projectId = await app.CreateProjectAsync(client, name, "Thriller");

        Assert.Contains(name, await client.GetStringAsync($"/Projects/Details/{projectId}"));
        using var connection = app.Database();
        var metrics = await connection.QueryAsync<string>("SELECT MetricName FROM dbo.SceneMetricTypes WHERE ProjectID = @projectId", new { projectId });
        Assert.Contains("Danger", metrics);
        Assert.Contains("Tension", metrics);
    }

    [Fact]
    public async Task EditingAProjectRenamesItAndKeepsItsMetrics()
    {
        var client = app.Browser();
        var projectId = await app.CreateProjectAsync(client, PlotLineApp.Unique("Before"), "Mystery");
        var renamed = PlotLineApp.Unique("After");

        // The edit posts no preset key. Afterwards the project still holds exactly the six metrics
        // its Mystery preset created, so saving an edit neither re-applies nor drops them.
        var response = await PlotLineApp.PostFormAsync(client, $"/Projects/Edit/{projectId}", "/Projects/Save", new Dictionary<string, string>
        {
            ["ProjectID"] = projectId.ToString(),
            ["ProjectName"] = renamed,
            ["Description"] = "Rewritten"
        });

        // The save redirects to the same project's ID.
        Assert.Equal(projectId, PlotLineApp.RedirectId(response));
        var details = await client.GetStringAsync($"/Projects/Details/{projectId}");
        Assert.Contains(renamed, details);
        Assert.Contains("Rewritten", details);
        using var connection = app.Database();
        Assert.Equal(6, await connection.ExecuteScalarAsync<int>("SELECT COUNT(*) FROM dbo.SceneMetricTypes WHERE ProjectID = @projectId", new { projectId }));
    }

    [Fact]
    public async Task ProjectDetailsListBooksInSeriesOrder()
    {
        var client = app.Browser();
        var projectId = await app.CreateProjectAsync(client, PlotLineApp.Unique("Series"));
        // Books are created with series numbers 2 and then 1, so the details page is shown to
        // order by number, not by creation.
        await app.CreateBookAsync(client, projectId, "The Second", 2);
        await app.CreateBookAsync(client, projectId, "The First", 1);

        var details = await client.GetStringAsync($"/Projects/Details/{projectId}");

        Assert.True(details.IndexOf("Book 1: The First") < details.IndexOf("Book 2: The Second"));
    }

    [Fact]
    public async Task ArchivingAProjectTakesItOffTheList()
    {
        var client = app.Browser();
        var name = PlotLineApp.Unique("Archived");
        var projectId = await app.CreateProjectAsync(client, name);

        // Archiving redirects to the list. The project then no longer appears there, and its
        // details page answers 404.
        var response = await PlotLineApp.PostFormAsync(client, $"/Projects/Details/{projectId}", $"/Projects/Archive/{projectId}", new Dictionary<string, string>());

        Assert.Equal("/", response.Headers.Location!.OriginalString);
        var list = await client.GetStringAsync("/");
        Assert.DoesNotContain(name, list);
        Assert.Contains("Project archived. You can restore it from Archived Items.", list);
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync($"/Projects/Details/{projectId}")).StatusCode);
    }

    [Fact]
    public async Task AProjectWithoutANameComesBackWithTheMessageAndPresets()
    {
        var client = app.Browser();

        // An empty name with ProjectID 0 is a failed create: the form comes back with status 200,
        // the required-field message and the chosen Romance preset still selected.
        var response = await PlotLineApp.PostFormAsync(client, "/Projects/Create", "/Projects/Save", new Dictionary<string, string>
        {
            ["ProjectID"] = "0",
            ["ProjectName"] = "",
            ["GenreMetricPresetKey"] = "Romance"
        });

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        var page = await response.Content.ReadAsStringAsync();
        Assert.Contains("The Project / Series name field is required.", page);
        Assert.Contains("<option selected=\"selected\" value=\"Romance\">", page);
    }

    [Fact]
    public async Task UnknownProjectsAreNotFound()
    {
        var client = app.Browser();

        // ID 0 matches no project on either page.
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync("/Projects/Details/0")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync("/Projects/Edit/0")).StatusCode);
    }
}
