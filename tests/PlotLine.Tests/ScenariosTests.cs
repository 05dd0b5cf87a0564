/*
 * Builds a two-chapter story with a hard scene dependency, copies it into a scenario and drives
 * the scenario pages: reordering scenes, validating, comparing, applying and archiving. The
 * helpers return chapter and scene IDs in fixed positions that the tests index. ScenarioOrderAsync
 * turns the timeline page into a " | "-joined list of chapter and scene titles, so a whole order
 * can be compared as one string. Scenario moves are checked against the real chapter lists to show
 * the two stay separate until the scenario is applied.
 */
using System.Net;
using System.Text.RegularExpressions;

namespace PlotLine.Tests;

[Collection(nameof(PlotLineApp))]
public sealed class ScenariosTests(PlotLineApp app)
{
    /// <summary>
    /// Apply accepts only this exact text. The lowercased copy in the apply test is refused, so the
    /// check is case-sensitive.
    /// </summary>
    private const string Confirmation = "This will replace the current scene order with the scenario order. Continue?";

    /// <summary>
    /// A project whose first chapter holds "The clue" and "The reveal", which needs the clue (a
    /// hard dependency), and whose second chapter holds "The wreck"; then a scenario of it.
    /// </summary>
    private async Task<(int ProjectId, int[] Chapters, int[] Scenes, int ScenarioId)> StoryWithScenarioAsync(HttpClient client)
    {
        // The assertions show the helper's book and first chapter as "Dawn" and "Arrival".
        var (projectId, bookId, first) = await app.CreateChapterInNewProjectAsync(client);
        var second = await app.CreateChapterAsync(client, bookId, "Storm");
        var clue = await app.CreateSceneAsync(client, first, "The clue");
        // SceneNumber 2 places the reveal after the clue in the first chapter.
        var reveal = await app.CreateSceneAsync(client, first, "The reveal", new Dictionary<string, string> { ["SceneNumber"] = "2" });
        var wreck = await app.CreateSceneAsync(client, second, "The wreck");
        // Posted from the clue's edit page, this records that the reveal depends on the clue as a
        // hard dependency. Validation later reports breaking it with High severity.
        await PlotLineApp.PostFormAsync(client, $"/Scenes/Edit/{clue}", "/Scenes/AddSceneDependency", new Dictionary<string, string>
        {
            ["ProjectID"] = projectId.ToString(),
            ["CurrentSceneID"] = reveal.ToString(),
            ["RelatedSceneID"] = clue.ToString(),
            ["Direction"] = "CurrentDependsOnRelated",
            ["SceneDependencyTypeID"] = "2",
            ["IsHardDependency"] = "true"
        });
        // With no book chosen the scenario covers the whole project, and its redirect carries the
        // new scenario's ID.
        var response = await PlotLineApp.PostFormAsync(client, $"/Scenarios/Create?projectId={projectId}", "/Scenarios/Create", new Dictionary<string, string>
        {
            ["ProjectID"] = projectId.ToString(),
            ["ScenarioName"] = "Reveal first",
            ["Description"] = "What if the reveal opens the book?"
        });
        // Scenes are returned as clue, reveal and wreck, and MoveRevealAndWreckAsync and the tests
        // rely on these positions.
        return (projectId, [first, second], [clue, reveal, wreck], PlotLineApp.RedirectId(response));
    }

    /// <summary>
    /// The scenario's chapters and scene titles in the order its timeline shows them.
    /// </summary>
    private static async Task<string> ScenarioOrderAsync(HttpClient client, int scenarioId) =>
        string.Join(" | ", Regex.Matches(await client.GetStringAsync($"/Scenarios/Timeline/{scenarioId}"), "<h4>Chapter [^:]+: ([^<]+)</h4>|<li>([^<]+)</li>")
            .Select(x => x.Groups[1].Success ? x.Groups[1].Value : x.Groups[2].Value));

    private static Task<HttpResponseMessage> PostAsync(HttpClient client, int scenarioId, string action, Dictionary<string, string> fields) =>
        PlotLineApp.PostFormAsync(client, $"/Scenarios/Timeline/{scenarioId}", action, fields);

    /// <summary>
    /// Puts the reveal before the clue it needs, and the wreck at the start of the first chapter.
    /// </summary>
    private static async Task MoveRevealAndWreckAsync(HttpClient client, int scenarioId, int[] chapters, int[] scenes)
    {
        // First the reveal goes before the clue inside Arrival, then the wreck leaves Storm for
        // the start of Arrival, giving "Arrival | The wreck | The reveal | The clue | Storm".
        await PostAsync(client, scenarioId, "/Scenarios/MoveScene", new() { ["scenarioId"] = scenarioId.ToString(), ["sceneId"] = scenes[1].ToString(), ["anchorSceneId"] = scenes[0].ToString(), ["position"] = "Before" });
        await PostAsync(client, scenarioId, "/Scenarios/MoveScene", new() { ["scenarioId"] = scenarioId.ToString(), ["sceneId"] = scenes[2].ToString(), ["targetChapterId"] = chapters[0].ToString(), ["position"] = "Start" });
    }

    [Fact]
    public async Task ACreatedScenarioCopiesTheSceneOrderAndIsListed()
    {
        var client = app.Browser();
        var (projectId, _, _, scenarioId) = await StoryWithScenarioAsync(client);

        // The copy starts in the real order, with chapter titles interleaved with their scenes.
        Assert.Equal("Arrival | The clue | The reveal | Storm | The wreck", await ScenarioOrderAsync(client, scenarioId));
        var list = await client.GetStringAsync($"/Scenarios?projectId={projectId}");
        Assert.Contains($"<a href=\"/Scenarios/Timeline/{scenarioId}\">Reveal first</a>", list);
        Assert.Contains("<td>The whole project</td>", list);
        Assert.Contains("What if the reveal opens the book?", await client.GetStringAsync($"/Scenarios/Timeline/{scenarioId}"));
    }

    [Fact]
    public async Task AScenarioWithoutANameComesBackWithItsMessage()
    {
        var client = app.Browser();
        var (projectId, _, _) = await app.CreateChapterInNewProjectAsync(client);

        // A name of a single space is treated as missing. The form returns with status 200 and
        // still offers the project's book.
        var response = await PlotLineApp.PostFormAsync(client, $"/Scenarios/Create?projectId={projectId}", "/Scenarios/Create", new Dictionary<string, string> { ["ProjectID"] = projectId.ToString(), ["ScenarioName"] = " " });

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        var page = await response.Content.ReadAsStringAsync();
        Assert.Contains("Scenario name is required.", page);
        Assert.Contains(">Book 1: Dawn</option>", page);
    }

    [Fact]
    public async Task MovingScenesInAScenarioLeavesTheRealOrderAlone()
    {
        var client = app.Browser();
        var (_, chapters, scenes, scenarioId) = await StoryWithScenarioAsync(client);

        await MoveRevealAndWreckAsync(client, scenarioId, chapters, scenes);

        // The scenario shows the new order, while the real chapters keep "1: The clue | 2: The
        // reveal" and "1: The wreck".
        Assert.Equal("Arrival | The wreck | The reveal | The clue | Storm", await ScenarioOrderAsync(client, scenarioId));
        Assert.Equal("1: The clue | 2: The reveal", await ScenesTests.ChapterScenesAsync(client, chapters[0]));
        Assert.Equal("1: The wreck", await ScenesTests.ChapterScenesAsync(client, chapters[1]));
    }

    [Fact]
    public async Task ValidatingAScenarioWarnsOfADependencyItBreaks()
    {
        var client = app.Browser();
        var (_, chapters, scenes, scenarioId) = await StoryWithScenarioAsync(client);
        await MoveRevealAndWreckAsync(client, scenarioId, chapters, scenes);

        // Validation posts an empty form and redirects back to the timeline, where its result is
        // shown.
        var response = await PostAsync(client, scenarioId, $"/Scenarios/Validate/{scenarioId}", new());

        Assert.Equal($"/Scenarios/Timeline/{scenarioId}", response.Headers.Location!.OriginalString);
        var timeline = await client.GetStringAsync($"/Scenarios/Timeline/{scenarioId}");
        Assert.Contains("Scenario validation found 1 warning.", timeline);
        // The expected row is HTML-encoded, so quotes appear as &quot;. Its dependency type label
        // comes from the dependency created in the setup.
        Assert.Contains("<td>High</td><td>Scene Dependency Out Of Order</td><td>Scene &quot;Dawn / Ch 1: The reveal&quot; needs &quot;Dawn / Ch 1: The clue&quot; (Reveal Setup), which the scenario places after it.</td>", timeline);
    }

    [Fact]
    public async Task ComparingShowsTheMovedScenesAndTheWarnings()
    {
        var client = app.Browser();
        var (_, chapters, scenes, scenarioId) = await StoryWithScenarioAsync(client);
        await MoveRevealAndWreckAsync(client, scenarioId, chapters, scenes);
        await PostAsync(client, scenarioId, $"/Scenarios/Validate/{scenarioId}", new());

        var compare = await client.GetStringAsync($"/Scenarios/Compare/{scenarioId}");

        // The expected text includes the row's newline and indentation, and it pins both positions
        // of the wreck: Storm, place 1 in the main story and Arrival, place 1 in the scenario.
        Assert.Contains("The wreck</a></td>\n                        <td>Book 1: Dawn / Chapter 1: Storm, place 1</td>\n                        <td>Book 1: Dawn / Chapter 1: Arrival, place 1</td>", compare);
        Assert.Contains("which the scenario places after it.", compare);
    }

    [Fact]
    public async Task ApplyingNeedsTheExactTextThenReordersTheStoryAndRevalidatesIt()
    {
        var client = app.Browser();
        var (projectId, chapters, scenes, scenarioId) = await StoryWithScenarioAsync(client);
        await MoveRevealAndWreckAsync(client, scenarioId, chapters, scenes);
        Task<HttpResponseMessage> ApplyAsync(string text) =>
            PlotLineApp.PostFormAsync(client, $"/Scenarios/Compare/{scenarioId}", $"/Scenarios/Apply/{scenarioId}", new Dictionary<string, string> { ["confirmation"] = text });

        // The lowercased confirmation is refused with a redirect back to Compare, and the real
        // order stays as it was.
        var refused = await ApplyAsync(Confirmation.ToLowerInvariant());

        Assert.Equal($"/Scenarios/Compare/{scenarioId}", refused.Headers.Location!.OriginalString);
        Assert.Contains("Scenario was not applied. Use the exact confirmation text.", await client.GetStringAsync($"/Scenarios/Compare/{scenarioId}"));
        Assert.Equal("1: The clue | 2: The reveal", await ScenesTests.ChapterScenesAsync(client, chapters[0]));

        // The exact text applies the scenario: all three scenes now sit in Arrival, numbered 1 to
        // 3 in scenario order, and Storm is left with none.
        var applied = await ApplyAsync(Confirmation);

        Assert.Equal($"/Scenarios/Timeline/{scenarioId}", applied.Headers.Location!.OriginalString);
        Assert.Contains("Scenario applied to the main story order.", await client.GetStringAsync($"/Scenarios/Timeline/{scenarioId}"));
        Assert.Equal("1: The wreck | 2: The reveal | 3: The clue", await ScenesTests.ChapterScenesAsync(client, chapters[0]));
        Assert.Equal("", await ScenesTests.ChapterScenesAsync(client, chapters[1]));
        // After applying, the scenario matches the main story. The project's warnings now report
        // the broken dependency with the renumbered scenes 2 and 3, which shows the story was
        // revalidated.
        Assert.Contains("The scenario has the same order as the main story.", await client.GetStringAsync($"/Scenarios/Compare/{scenarioId}"));
        Assert.Contains("Scene 2: The reveal&quot; needs &quot;Dawn / Ch 1 / Scene 3: The clue&quot;", await client.GetStringAsync($"/Warnings?projectId={projectId}"));
    }

    [Fact]
    public async Task ArchivingAScenarioTakesItOffTheList()
    {
        var client = app.Browser();
        var (projectId, _, _, scenarioId) = await StoryWithScenarioAsync(client);

        // Archiving redirects to the project's scenario list. The scenario disappears from that
        // list, and its timeline answers 404.
        var response = await PostAsync(client, scenarioId, $"/Scenarios/Archive/{scenarioId}", new() { ["projectId"] = projectId.ToString() });

        Assert.Equal($"/Scenarios?projectId={projectId}", response.Headers.Location!.OriginalString);
        var list = await client.GetStringAsync($"/Scenarios?projectId={projectId}");
        Assert.Contains("Scenario archived. You can restore it from Archived Items.", list);
        Assert.DoesNotContain("Reveal first", list);
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync($"/Scenarios/Timeline/{scenarioId}")).StatusCode);
    }

    [Fact]
    public async Task UnknownScenariosAndProjectsAreNotFound()
    {
        var client = app.Browser();

        // Each of these pages answers 404 for an ID of 0, whether the ID names a project or a
        // scenario.
        foreach (var page in new[] { "/Scenarios?projectId=0", "/Scenarios/Create?projectId=0", "/Scenarios/Timeline/0", "/Scenarios/Compare/0" })
        {
            Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync(page)).StatusCode);
        }
    }
}
