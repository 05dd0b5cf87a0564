/*
 * Drives a project's scene-metric pages through an HTTP client and checks the results in the
 * returned HTML and, through Dapper, directly in the SceneMetricTypes table. Each test creates its
 * own uniquely named project, sometimes from a genre preset, so that preset's metrics already
 * exist and tests do not see each other's rows. The helpers build the metric form, post it from
 * the metrics page and cut a named group out of the page. Flash messages are checked by loading
 * the page again after a redirecting post.
 */
using System.Net;
using Dapper;

namespace PlotLine.Tests;

/// <summary>
/// The xUnit collection attribute makes the classes in this collection share one PlotLineApp
/// fixture, which arrives through the primary constructor, and keeps their tests from running in
/// parallel with each other.
/// </summary>
[Collection(nameof(PlotLineApp))]
public sealed class ProjectMetricsTests(PlotLineApp app)
{
    /// <summary>
    /// Looks up a metric's ID by project and name. QuerySingleAsync throws unless exactly one row
    /// matches, so a missing or duplicated name fails the test here.
    /// </summary>
    private async Task<int> MetricIdAsync(int projectId, string name)
    {
        using var connection = app.Database();
        return await connection.QuerySingleAsync<int>("SELECT MetricTypeID FROM dbo.SceneMetricTypes WHERE ProjectID = @projectId AND MetricName = @name", new { projectId, name });
    }

    /// <summary>
    /// Builds the edit form's fields as strings. A metricTypeId of 0 posts a new metric, as the add
    /// test shows, and a real ID edits that metric. Description and SortOrder are fixed, so only
    /// the name, bounds, default and active flag vary.
    /// </summary>
    private static Dictionary<string, string> Metric(int projectId, int metricTypeId, string name, int min, int max, int defaultValue, bool isActive = true) => new()
    {
        ["MetricTypeID"] = metricTypeId.ToString(),
        ["ProjectID"] = projectId.ToString(),
        ["MetricName"] = name,
        ["Description"] = "How much is at stake",
        ["MinValue"] = min.ToString(),
        ["MaxValue"] = max.ToString(),
        ["DefaultValue"] = defaultValue.ToString(),
        ["SortOrder"] = "50",
        ["IsActive"] = isActive ? "true" : "false"
    };

    /// <summary>
    /// The first path is the metrics page the form is posted from, and the second is the action it
    /// posts to. A null field set is sent as an empty form.
    /// </summary>
    private static Task<HttpResponseMessage> PostAsync(HttpClient client, int projectId, string action, IDictionary<string, string>? fields = null) =>
        PlotLineApp.PostFormAsync(client, $"/ProjectMetrics?projectId={projectId}", action, fields ?? new Dictionary<string, string>());

    /// <summary>
    /// Returns the text from the first occurrence of the heading up to, but not including, the next
    /// closing section tag, so an assertion on it sees only that group. The search is
    /// case-sensitive, so "Active metrics" does not match inside "Inactive metrics". If the heading
    /// or the closing tag is absent, IndexOf gives -1 and the range throws.
    /// </summary>
    private static string Section(string page, string heading) =>
        page[page.IndexOf(heading)..(page.IndexOf("</section>", page.IndexOf(heading)))];

    [Fact]
    public async Task TheMetricsPageListsThePresetsMetricsWithTheAddForm()
    {
        var client = app.Browser();
        var projectId = await app.CreateProjectAsync(client, PlotLineApp.Unique("Saga"), "Romance");

        var page = await client.GetStringAsync($"/ProjectMetrics?projectId={projectId}");

        // Page position stands in for display order: Overall Intensity must be rendered before the
        // Romance preset's Romantic Tension.
        Assert.True(page.IndexOf("Overall Intensity") < page.IndexOf("Romantic Tension"));
        Assert.Contains("Add a metric", page);
    }

    [Fact]
    public async Task AddingAndEditingAMetricSavesIt()
    {
        var client = app.Browser();
        var projectId = await app.CreateProjectAsync(client, PlotLineApp.Unique("Saga"));

        // Adds "Stakes" with a range of 0 to 5 and a default of 2. The post redirects back to the
        // metrics page, and the next load of that page shows the added message.
        var added = await PostAsync(client, projectId, "/ProjectMetrics/Save", Metric(projectId, 0, "Stakes", 0, 5, 2));
        Assert.Equal($"/ProjectMetrics?projectId={projectId}", added.Headers.Location!.OriginalString);
        Assert.Contains("Scene metric added.", await client.GetStringAsync($"/ProjectMetrics?projectId={projectId}"));
        // The add redirect carries no ID, so the new row's ID is read from the database before the
        // edit.
        var metricId = await MetricIdAsync(projectId, "Stakes");

        // Renames the metric to "Peril" and sets the default equal to the new maximum, so a
        // default on the upper bound is accepted. The list then shows the range as "1 to 7".
        var edited = await PlotLineApp.PostFormAsync(client, $"/ProjectMetrics/Edit?projectId={projectId}&id={metricId}", "/ProjectMetrics/Save", Metric(projectId, metricId, "Peril", 1, 7, 7));

        Assert.Equal(HttpStatusCode.Redirect, edited.StatusCode);
        var page = await client.GetStringAsync($"/ProjectMetrics?projectId={projectId}");
        Assert.Contains("Scene metric updated.", page);
        Assert.Contains("Peril", page);
        Assert.Contains("1 to 7", page);
    }

    [Fact]
    public async Task BrokenRangeRulesKeepTheMetricAsItWas()
    {
        var client = app.Browser();
        var projectId = await app.CreateProjectAsync(client, PlotLineApp.Unique("Saga"));
        // Tension exists without a preset being named, and the last assertion shows its stored
        // range is 1 to 10 with a default of 5.
        var metricId = await MetricIdAsync(projectId, "Tension");
        var editForm = $"/ProjectMetrics/Edit?projectId={projectId}&id={metricId}";

        // With both bounds at 5, only the bound rule is reported: the default of 5 lies inside 5
        // to 5, so the default message stays absent. A failed save answers 200 with the form
        // instead of redirecting.
        var equalBounds = await PlotLineApp.PostFormAsync(client, editForm, "/ProjectMetrics/Save", Metric(projectId, metricId, "Tension", 5, 5, 5));
        var page = await equalBounds.Content.ReadAsStringAsync();
        Assert.Equal(HttpStatusCode.OK, equalBounds.StatusCode);
        Assert.Contains("Maximum value must be greater than minimum value.", page);
        Assert.DoesNotContain("Default value must sit inside the metric range.", page);

        var defaultOutside = await PlotLineApp.PostFormAsync(client, editForm, "/ProjectMetrics/Save", Metric(projectId, metricId, "Tension", 1, 10, 11));
        Assert.Contains("Default value must sit inside the metric range.", await defaultOutside.Content.ReadAsStringAsync());

        // An invalid new metric, whose minimum of 3 is above its maximum of 1, comes back with its
        // entered name still in the form.
        var newOutside = await PostAsync(client, projectId, "/ProjectMetrics/Save", Metric(projectId, 0, "Broken", 3, 1, 2));
        page = await newOutside.Content.ReadAsStringAsync();
        Assert.Contains("Maximum value must be greater than minimum value.", page);
        Assert.Contains("value=\"Broken\"", page);

        using var connection = app.Database();
        // Neither rejected edit reached the row, which keeps 1, 10 and 5, and no "Broken" row was
        // created.
        Assert.Equal((1, 10, 5), await connection.QuerySingleAsync<(int, int, int)>("SELECT MinValue, `MaxValue`, DefaultValue FROM dbo.SceneMetricTypes WHERE MetricTypeID = @metricId", new { metricId }));
        Assert.Equal(0, await connection.ExecuteScalarAsync<int>("SELECT COUNT(*) FROM dbo.SceneMetricTypes WHERE ProjectID = @projectId AND MetricName = 'Broken'", new { projectId }));
    }

    [Fact]
    public async Task AddingMissingDefaultsRestoresOnlyThePresetsMissingNames()
    {
        var client = app.Browser();
        var projectId = await app.CreateProjectAsync(client, PlotLineApp.Unique("Saga"), "Mystery");
        var clueDensity = await MetricIdAsync(projectId, "Clue Density");
        // Removal succeeds only for inactive metrics, so Clue Density is deactivated first and
        // then removed, leaving the project one preset name short.
        await PostAsync(client, projectId, "/ProjectMetrics/SetActive", new Dictionary<string, string> { ["projectId"] = projectId.ToString(), ["id"] = clueDensity.ToString(), ["isActive"] = "false" });
        await PostAsync(client, projectId, "/ProjectMetrics/Remove", new Dictionary<string, string> { ["projectId"] = projectId.ToString(), ["id"] = clueDensity.ToString() });

        // AddMissingDefaults re-adds by name the preset metrics the project no longer has.
        var response = await PostAsync(client, projectId, "/ProjectMetrics/AddMissingDefaults", new Dictionary<string, string> { ["projectId"] = projectId.ToString() });

        Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
        Assert.Contains("Missing default scene metrics added.", await client.GetStringAsync($"/ProjectMetrics?projectId={projectId}"));
        using var connection = app.Database();
        var names = (await connection.QueryAsync<string>("SELECT MetricName FROM dbo.SceneMetricTypes WHERE ProjectID = @projectId", new { projectId })).ToList();
        // Six names means the removed metric came back without duplicating the others, and a name
        // outside the Mystery preset, such as Magic Use, was not added.
        Assert.Equal(6, names.Count);
        Assert.Contains("Clue Density", names);
        Assert.DoesNotContain("Magic Use", names);
    }

    [Fact]
    public async Task DeactivatingAndReactivatingMovesAMetricBetweenGroups()
    {
        var client = app.Browser();
        var projectId = await app.CreateProjectAsync(client, PlotLineApp.Unique("Saga"));
        var action = await MetricIdAsync(projectId, "Action");

        // Deactivating moves the link into the "Inactive metrics" section and reactivating moves
        // it back to "Active metrics". Section limits each check to one group.
        await PostAsync(client, projectId, "/ProjectMetrics/SetActive", new Dictionary<string, string> { ["projectId"] = projectId.ToString(), ["id"] = action.ToString(), ["isActive"] = "false" });
        var page = await client.GetStringAsync($"/ProjectMetrics?projectId={projectId}");
        Assert.Contains("Metric deactivated.", page);
        Assert.Contains(">Action</a>", Section(page, "Inactive metrics"));

        await PostAsync(client, projectId, "/ProjectMetrics/SetActive", new Dictionary<string, string> { ["projectId"] = projectId.ToString(), ["id"] = action.ToString(), ["isActive"] = "true" });
        page = await client.GetStringAsync($"/ProjectMetrics?projectId={projectId}");
        Assert.Contains("Metric reactivated.", page);
        Assert.Contains(">Action</a>", Section(page, "Active metrics"));

        // ID 0 matches no metric, so the deactivation fails and the metrics page reports it.
        await PostAsync(client, projectId, "/ProjectMetrics/SetActive", new Dictionary<string, string> { ["projectId"] = projectId.ToString(), ["id"] = "0", ["isActive"] = "false" });
        Assert.Contains("Metric could not be deactivated.", await client.GetStringAsync($"/ProjectMetrics?projectId={projectId}"));
    }

    [Fact]
    public async Task MovingAMetricSwapsItWithItsNeighbourInsideItsGroup()
    {
        var client = app.Browser();
        var projectId = await app.CreateProjectAsync(client, PlotLineApp.Unique("Saga"));
        var intensity = await MetricIdAsync(projectId, "Overall Intensity");
        var tension = await MetricIdAsync(projectId, "Tension");

        // Tension moving up takes Overall Intensity's place, which shows Overall Intensity sat
        // directly above it in the active group.
        await PostAsync(client, projectId, "/ProjectMetrics/Move", new Dictionary<string, string> { ["projectId"] = projectId.ToString(), ["id"] = tension.ToString(), ["direction"] = "up" });
        var page = await client.GetStringAsync($"/ProjectMetrics?projectId={projectId}");
        Assert.Contains("Metric moved up.", page);
        Assert.True(page.IndexOf(">Tension</a>") < page.IndexOf(">Overall Intensity</a>"));

        // "Up" differs in case from the first call yet is still read as up. Tension is now first
        // in its group, so it cannot move further.
        await PostAsync(client, projectId, "/ProjectMetrics/Move", new Dictionary<string, string> { ["projectId"] = projectId.ToString(), ["id"] = tension.ToString(), ["direction"] = "Up" });
        Assert.Contains("Metric could not be moved up because it is already at the edge of its group.", await client.GetStringAsync($"/ProjectMetrics?projectId={projectId}"));

        // Alone in the inactive group, a metric has no neighbour either way.
        await PostAsync(client, projectId, "/ProjectMetrics/SetActive", new Dictionary<string, string> { ["projectId"] = projectId.ToString(), ["id"] = intensity.ToString(), ["isActive"] = "false" });
        await PostAsync(client, projectId, "/ProjectMetrics/Move", new Dictionary<string, string> { ["projectId"] = projectId.ToString(), ["id"] = intensity.ToString(), ["direction"] = "Down" });
        Assert.Contains("Metric could not be moved down", await client.GetStringAsync($"/ProjectMetrics?projectId={projectId}"));
    }

    [Fact]
    public async Task OnlyAnInactiveMetricThatNoSceneUsesCanBeRemoved()
    {
        var client = app.Browser();
        var projectId = await app.CreateProjectAsync(client, PlotLineApp.Unique("Saga"));
        var chapterId = await app.CreateChapterAsync(client, await app.CreateBookAsync(client, projectId, "Dawn"), "Arrival");
        var tension = await MetricIdAsync(projectId, "Tension");
        var action = await MetricIdAsync(projectId, "Action");
        using var connection = app.Database();
        // Runs as one batch on one connection, so LAST_INSERT_ID() returns the new scene's ID for
        // the metric value row. Tension then has a stored value of 4 and is made inactive directly
        // in the table.
        await connection.ExecuteAsync(
            @"INSERT INTO dbo.Scenes (ChapterID, SceneNumber, SortOrder, SceneTitle, TimeModeID, TimeConfidenceID, RevisionStatusID) VALUES (@chapterId, 1, 1, 'Scored', 1, 1, 1);
              INSERT INTO dbo.SceneMetricValues (SceneID, MetricTypeID, Value) VALUES (LAST_INSERT_ID(), @tension, 4);
              UPDATE dbo.SceneMetricTypes SET IsActive = 0 WHERE MetricTypeID = @tension",
            new { chapterId, tension });
        Task<HttpResponseMessage> Remove(int id) => PostAsync(client, projectId, "/ProjectMetrics/Remove", new Dictionary<string, string> { ["projectId"] = projectId.ToString(), ["id"] = id.ToString() });
        // One message covers both reasons for refusal, so the test checks that it appears after
        // each attempt, not which reason applied.
        const string refused = "Metric cannot be removed because scene values exist or the metric is still active.";

        // Tension is inactive but has a scene value, while Action has no values but is still
        // active, so both removals are refused.
        await Remove(tension);
        Assert.Contains(refused, await client.GetStringAsync($"/ProjectMetrics?projectId={projectId}"));
        await Remove(action);
        Assert.Contains(refused, await client.GetStringAsync($"/ProjectMetrics?projectId={projectId}"));

        // Once Action is inactive and unused, the removal succeeds, and Tension stays listed.
        await PostAsync(client, projectId, "/ProjectMetrics/SetActive", new Dictionary<string, string> { ["projectId"] = projectId.ToString(), ["id"] = action.ToString(), ["isActive"] = "false" });
        await Remove(action);
        var page = await client.GetStringAsync($"/ProjectMetrics?projectId={projectId}");
        Assert.Contains("Unused metric removed.", page);
        Assert.DoesNotContain(">Action</a>", page);
        Assert.Contains(">Tension</a>", page);
    }

    [Fact]
    public async Task UnknownProjectsAndOtherProjectsMetricsAreNotFound()
    {
        var client = app.Browser();
        var projectId = await app.CreateProjectAsync(client, PlotLineApp.Unique("Saga"));
        var otherMetric = await MetricIdAsync(await app.CreateProjectAsync(client, PlotLineApp.Unique("Other")), "Tension");

        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync("/ProjectMetrics?projectId=0")).StatusCode);
        // Editing another project's metric through this project's ID answers 404, just as a
        // project ID of 0 does.
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync($"/ProjectMetrics/Edit?projectId={projectId}&id={otherMetric}")).StatusCode);
    }
}
