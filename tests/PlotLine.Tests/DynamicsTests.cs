/*
 * Drives the relationship map and the dynamics pages end to end over HTTP. Each test builds a
 * fresh project through the app's forms and helpers, adds appearances, relationship events or
 * knowledge, then fetches the rendered HTML and checks substrings. NewStoryAsync creates one book
 * and one chapter holding numbered scenes, and AppearAsync posts one scene-character form per
 * scene, so scenes[n] is Scene n+1. The tests share the PlotLineApp fixture, so project names go
 * through Unique and each test reads back only ids from its own project.
 */
using System.Net;
using Dapper;

namespace PlotLine.Tests;

/// <summary>
/// The relationship map and the story-dynamics pages, over characters placed in scenes through the
/// scene editor's forms.
/// </summary>
[Collection(nameof(PlotLineApp))]
public sealed class DynamicsTests(PlotLineApp app)
{
    /// <summary>
    /// Returns the project id with the scene ids in creation order; the scenes are titled "Scene 1"
    /// to "Scene {sceneCount}", which later assertions match as "Dawn / Ch 1 / Scene n: Scene n".
    /// </summary>
    private async Task<(int ProjectId, int[] SceneIds)> NewStoryAsync(HttpClient client, int sceneCount)
    {
        var projectId = await app.CreateProjectAsync(client, PlotLineApp.Unique("Saga"));
        var chapterId = await app.CreateChapterAsync(client, await app.CreateBookAsync(client, projectId, "Dawn"), "Arrival");
        return (projectId, await app.CreateScenesAsync(chapterId, Enumerable.Range(1, sceneCount).Select(x => $"Scene {x}").ToArray()));
    }

    /// <summary>
    /// Posts one AddSceneCharacter form per scene id, in the order given. The mood ends with the
    /// database scene id, so assertions can only match its fixed prefix "Mood ".
    /// </summary>
    private static async Task AppearAsync(HttpClient client, int characterId, params int[] sceneIds)
    {
        foreach (var sceneId in sceneIds)
        {
            await PlotLineApp.PostSceneFormAsync(client, "AddSceneCharacter", new Dictionary<string, string>
            {
                ["SceneID"] = sceneId.ToString(),
                ["CharacterID"] = characterId.ToString(),
                ["EmotionalState"] = $"Mood {sceneId}"
            });
        }
    }

    [Fact]
    public async Task TheMapAsOfAChapterLeavesOutLaterEvents()
    {
        var client = app.Browser();
        var projectId = await app.CreateProjectAsync(client, PlotLineApp.Unique("Saga"));
        var bookId = await app.CreateBookAsync(client, projectId, "Dawn");
        var firstChapterId = await app.CreateChapterAsync(client, bookId, "Arrival");
        var secondChapterId = await app.CreateChapterAsync(client, bookId, "Flood");
        var firstScene = (await app.CreateScenesAsync(firstChapterId, "The harbour"))[0];
        var secondScene = (await app.CreateScenesAsync(secondChapterId, "The storm"))[0];
        var maraId = await app.CreateCharacterAsync(client, projectId, "Mara Quill");
        var tobiasId = await app.CreateCharacterAsync(client, projectId, "Tobias Fenn");
        var adaId = await app.CreateCharacterAsync(client, projectId, "Ada Lark");
        // Mara and Tobias go from Acquainted 3 in chapter one to Strained 8 in chapter two, and
        // Mara and Ada first appear together only in chapter two, so a map cut at chapter one must
        // show the first event alone.
        await app.AddRelationshipEventAsync(client, firstScene, await app.PairAsync(maraId, tobiasId, "Mentor"), "Acquainted", 3);
        await app.AddRelationshipEventAsync(client, secondScene, await app.PairAsync(maraId, tobiasId, "Mentor"), "Strained", 8);
        await app.AddRelationshipEventAsync(client, secondScene, await app.PairAsync(maraId, adaId), "Strangers", 1);

        var firstChapter = await client.GetStringAsync($"/RelationshipMap?projectId={projectId}&chapterId={firstChapterId}");
        // Adding focusCharacterId narrows the chapter-two map to pairs that involve Ada.
        var secondChapter = await client.GetStringAsync($"/RelationshipMap?projectId={projectId}&chapterId={secondChapterId}&focusCharacterId={adaId}");

        Assert.Contains("<h1>End of Dawn / Ch 1 <span", firstChapter);
        Assert.Contains("<td>Acquainted 3</td>", firstChapter);
        Assert.DoesNotContain("Strained", firstChapter);
        // Ada Lark is still listed as an option in the focus picker, so that option text is
        // stripped before checking that no pair line starts with her.
        Assert.DoesNotContain("Ada Lark and", firstChapter.Replace(">Ada Lark</option>", ""));
        Assert.Contains("Mara Quill and Ada Lark", secondChapter);
        Assert.DoesNotContain("Mara Quill and Tobias Fenn", secondChapter);
        Assert.Contains($"href=\"/RelationshipMap?projectId={projectId}\">Relationship map</a>", await client.GetStringAsync($"/Projects/Details/{projectId}"));
    }

    [Fact]
    public async Task TheDashboardCountsSharedScenesAndFindsANeglectedMainCharacter()
    {
        var client = app.Browser();
        var (projectId, scenes) = await NewStoryAsync(client, 8);
        // Mara and Ada are created with importance 10 and Tobias with 6, the split the note below
        // relies on.
        var maraId = await app.CreateCharacterAsync(client, projectId, "Mara Quill", "10");
        var adaId = await app.CreateCharacterAsync(client, projectId, "Ada Lark", "10");
        var tobiasId = await app.CreateCharacterAsync(client, projectId, "Tobias Fenn", "6");
        // Mara misses scenes 2 to 6, Ada only 2 to 5, and Tobias is not a main character.
        await AppearAsync(client, maraId, scenes[0], scenes[6]);
        await AppearAsync(client, adaId, scenes[0], scenes[5]);
        await AppearAsync(client, tobiasId, scenes[0], scenes[6]);

        var dashboard = await client.GetStringAsync($"/Dynamics/Story?projectId={projectId}");

        // Mara and Tobias both appear in scenes 1 and 7, which gives 2 shared scenes with Scene 7
        // as the last; Mara and Ada share only scene 1, which gives 1.
        Assert.Contains("Mara Quill + Tobias Fenn</h3>\n                    <span>2 scenes</span>", dashboard);
        Assert.Contains("Last: Dawn / Ch 1 / Scene 7: Scene 7", dashboard);
        Assert.Contains("Mara Quill + Ada Lark</h3>\n                    <span>1 scenes</span>", dashboard);
        // Mara's gap runs five scenes in a row, and the item links to scenes[1], the first scene
        // she misses. Ada's gap of four is not reported, which leaves the count at one item.
        Assert.Contains("<strong>Mara Quill is absent for 5 scenes in a row</strong>", dashboard);
        Assert.Contains($"href=\"/Scenes/Edit/{scenes[1]}\">Open scene</a>", dashboard);
        Assert.Contains("1 item</span>", dashboard);
        Assert.Contains($"href=\"/Dynamics/Story?projectId={projectId}\">Dynamics</a>", await client.GetStringAsync($"/Projects/Details/{projectId}"));
    }

    [Fact]
    public async Task RunningTheChecksReturnsToTheDashboard()
    {
        var client = app.Browser();
        var (projectId, _) = await NewStoryAsync(client, 1);

        var response = await PlotLineApp.PostFormAsync(client, $"/Dynamics/Story?projectId={projectId}", "/Dynamics/RunChecks", new Dictionary<string, string> { ["projectId"] = projectId.ToString() });

        // The test reads the Location header of the returned redirect instead of following it to
        // the page.
        Assert.Equal($"/Dynamics/Story?projectId={projectId}", response.Headers.Location!.OriginalString);
    }

    [Fact]
    public async Task TheCharacterArcShowsAppearancesAttributeChangesRelationshipsAndKnowledge()
    {
        var client = app.Browser();
        var (projectId, scenes) = await NewStoryAsync(client, 3);
        var maraId = await app.CreateCharacterAsync(client, projectId, "Mara Quill");
        await AppearAsync(client, maraId, scenes[0]);
        // Each scene carries one kind of event: an appearance in Scene 1, an Injury attribute
        // change in Scene 2, and a relationship event plus knowledge in Scene 3. The attribute
        // type id is looked up by its name.
        await PlotLineApp.PostSceneFormAsync(client, "AddCharacterAttributeEvent", new Dictionary<string, string>
        {
            ["SceneID"] = scenes[1].ToString(),
            ["CharacterID"] = maraId.ToString(),
            ["CharacterAttributeTypeID"] = (await app.LookupIdAsync("CharacterAttributeTypes", "CharacterAttributeTypeID", "TypeName", "Injury")).ToString(),
            ["AttributeValue"] = "Broken wrist"
        });
        await app.AddRelationshipEventAsync(client, scenes[2], await app.PairAsync(maraId, await app.CreateCharacterAsync(client, projectId, "Ada Lark")), "Broken", 9);
        await app.AddKnowledgeAsync(client, scenes[2], maraId, await app.CreatePlotThreadAsync(projectId, "Who cut the rope?"), "Knows");

        var arc = await client.GetStringAsync($"/Dynamics/CharacterArc?characterId={maraId}");

        // Matches the Scene 1 row's exact markup, including its newlines and indentation, so a
        // change to the template's whitespace breaks this assertion.
        Assert.Contains("Dawn / Ch 1 / Scene 1: Scene 1</a></td>\n                        <td></td>\n                        <td>Mood ", arc);
        Assert.Contains("<td>Injury: Broken wrist</td>", arc);
        Assert.True(arc.IndexOf("Scene 1: Scene 1") < arc.IndexOf("Scene 2: Scene 2"));
        Assert.Contains("Broken at 9", arc);
        Assert.Contains("<td>Who cut the rope?</td>", arc);
        // None of these events raises a dynamics issue for Mara.
        Assert.Contains("No dynamics issues found for this view.", arc);
    }

    [Fact]
    public async Task TheRelationshipEvolutionShowsEachChangeAndFlagsAnAbruptOne()
    {
        var client = app.Browser();
        var (projectId, scenes) = await NewStoryAsync(client, 3);
        var pair = await app.PairAsync(await app.CreateCharacterAsync(client, projectId, "Mara Quill"), await app.CreateCharacterAsync(client, projectId, "Tobias Fenn"));
        // Intensity runs 6, then 2, then 7, so the change column reads -4 for Strained and +5 for
        // Reconciled.
        await app.AddRelationshipEventAsync(client, scenes[0], pair, "Close", 6);
        await app.AddRelationshipEventAsync(client, scenes[1], pair, "Strained", 2);
        await app.AddRelationshipEventAsync(client, scenes[2], pair, "Reconciled", 7);
        using var connection = app.Database();
        // The page takes a CharacterRelationshipID, read back from the RelationshipEvents row
        // written for the first scene.
        var relationshipId = await connection.ExecuteScalarAsync<int>("SELECT CharacterRelationshipID FROM dbo.RelationshipEvents WHERE SceneID = @sceneId", new { sceneId = scenes[0] });

        var evolution = await client.GetStringAsync($"/Dynamics/RelationshipEvolution?characterRelationshipId={relationshipId}");

        Assert.Contains("<td>Strained</td>\n                        <td>2</td>\n                        <td>-4</td>", evolution);
        // The plus sign is asserted in its HTML-encoded form, because that is how the page renders
        // it.
        Assert.Contains("<td>Reconciled</td>\n                        <td>7</td>\n                        <td>&#x2B;5</td>", evolution);
        // Only the rise from 2 to 7 is flagged, and the flag links to Scene 3 where that rise
        // happens; the drop from 6 to 2 must not be flagged.
        Assert.Contains("<strong>Mara Quill and Tobias Fenn: intensity 2 to 7</strong>", evolution);
        Assert.DoesNotContain("intensity 6 to 2", evolution);
        Assert.Contains($"href=\"/Scenes/Edit/{scenes[2]}\">Open scene</a>", evolution);
    }

    [Fact]
    public async Task TheKnowledgeTimelineFlagsSuspectingWhatWasAlreadyKnown()
    {
        var client = app.Browser();
        var (projectId, scenes) = await NewStoryAsync(client, 2);
        var maraId = await app.CreateCharacterAsync(client, projectId, "Mara Quill");
        var adaId = await app.CreateCharacterAsync(client, projectId, "Ada Lark");
        var threadId = await app.CreatePlotThreadAsync(projectId, "Who cut the rope?");
        // Mara moves from Knows back to Suspects, which must be flagged; Ada moves from Suspects
        // to Knows, which must report no issue.
        await app.AddKnowledgeAsync(client, scenes[0], maraId, threadId, "Knows");
        await app.AddKnowledgeAsync(client, scenes[1], maraId, threadId, "Suspects");
        await app.AddKnowledgeAsync(client, scenes[0], adaId, threadId, "Suspects");
        await app.AddKnowledgeAsync(client, scenes[1], adaId, threadId, "Knows");

        var mara = await client.GetStringAsync($"/Dynamics/KnowledgeTimeline?characterId={maraId}");
        var ada = await client.GetStringAsync($"/Dynamics/KnowledgeTimeline?characterId={adaId}");

        Assert.True(mara.IndexOf("Knows in scene") < mara.IndexOf("Suspects in scene"));
        Assert.Contains("<strong>Mara Quill only suspects Who cut the rope? after knowing it</strong>", mara);
        Assert.Contains("Knew it in Dawn / Ch 1 / Scene 1: Scene 1; suspects it in Dawn / Ch 1 / Scene 2: Scene 2.", mara);
        Assert.Contains("No dynamics issues found for this view.", ada);
    }

    [Fact]
    public async Task UnknownDynamicsSubjectsAndMapProjectsAreNotFound()
    {
        var client = app.Browser();

        // Each page must answer 404 for an id that matches no row: 0 for the dynamics pages and
        // int.MaxValue for the map.
        foreach (var url in new[] { "/Dynamics/Story?projectId=0", "/Dynamics/CharacterArc?characterId=0", "/Dynamics/RelationshipEvolution?characterRelationshipId=0", "/Dynamics/KnowledgeTimeline?characterId=0", $"/RelationshipMap?projectId={int.MaxValue}" })
        {
            Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync(url)).StatusCode);
        }
    }
}
