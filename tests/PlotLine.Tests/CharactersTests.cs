/*
 * Exercises characters over HTTP and through the database. The tests cover the per-project list,
 * create and edit, archiving, and starting relationships shared by both characters. They also
 * cover a character's place in scenes and its effect on a scene's POV, attribute changes,
 * knowledge and relationship events recorded in scenes, and the age text that
 * ICharacterService.DisplayAge builds. Most tests post forms as a browser would and then read
 * either the rendered pages or the rows directly, so they check both what is stored and how it is
 * shown. Each test builds its own uniquely named project, so tests sharing the app's database do
 * not see each other's characters.
 */
using System.Net;
using Dapper;
using Microsoft.Extensions.DependencyInjection;
using PlotLine.Models;
using PlotLine.Services;

namespace PlotLine.Tests;

[Collection(nameof(PlotLineApp))]
public sealed class CharactersTests(PlotLineApp app)
{
    /// <summary>
    /// A project with one book, one chapter and the scenes named.
    /// </summary>
    private async Task<(int ProjectId, int[] SceneIds)> NewStoryAsync(HttpClient client, params string[] sceneTitles)
    {
        var projectId = await app.CreateProjectAsync(client, PlotLineApp.Unique("Saga"));
        var chapterId = await app.CreateChapterAsync(client, await app.CreateBookAsync(client, projectId, "Dawn"), "Arrival");
        // CreateScenesAsync takes only the chapter and the titles. The IDs come back in the order
        // the titles were given, so sceneIds[1] is Scene 2.
        return (projectId, await app.CreateScenesAsync(chapterId, sceneTitles));
    }

    /// <summary>
    /// CharacterID 0 marks a new character. Tests add optional fields to the returned dictionary
    /// before posting it.
    /// </summary>
    private static Dictionary<string, string> CharacterForm(int projectId, string name) => new()
    {
        ["CharacterID"] = "0",
        ["ProjectID"] = projectId.ToString(),
        ["CharacterName"] = name
    };

    /// <summary>
    /// Opens a fresh connection for each query and disposes it on return, for checks that need a
    /// single number.
    /// </summary>
    private async Task<int> ScalarAsync(string sql, object parameters)
    {
        using var connection = app.Database();
        return await connection.ExecuteScalarAsync<int>(sql, parameters);
    }

    /// <summary>
    /// Records a starting relationship from characterId to relatedId and returns its ID.
    /// ReturnCharacterID is set to relatedId, so the redirect lands on the related character's
    /// page, as the assertion checks. The lookup IDs are found by name, so the relationship type
    /// and state need no fixed numbers.
    /// </summary>
    private async Task<int> SaveInitialRelationshipAsync(HttpClient client, int projectId, int characterId, int relatedId)
    {
        var response = await PlotLineApp.PostFormAsync(client, $"/Characters/Details/{characterId}", "/Characters/SaveInitialRelationship", new Dictionary<string, string>
        {
            ["CharacterRelationshipID"] = "0",
            ["ProjectID"] = projectId.ToString(),
            ["CharacterID"] = characterId.ToString(),
            ["ReturnCharacterID"] = relatedId.ToString(),
            ["RelatedCharacterID"] = relatedId.ToString(),
            ["RelationshipTypeID"] = (await app.LookupIdAsync("RelationshipTypes", "RelationshipTypeID", "TypeName", "Mentor")).ToString(),
            ["InitialRelationshipStateID"] = (await app.LookupIdAsync("RelationshipStates", "RelationshipStateID", "StateName", "Close")).ToString(),
            ["InitialIntensity"] = "7",
            ["IsReciprocal"] = "true",
            ["ReaderInitiallyKnows"] = "false",
            ["Notes"] = "Taught her the channels"
        });
        Assert.Equal($"/Characters/Details/{relatedId}", response.Headers.Location!.OriginalString);
        using var connection = app.Database();
        // The pair is looked up in the order it was posted, with characterId as A and relatedId as
        // B. QuerySingleAsync throws unless exactly one row matches, so a duplicate pair would
        // also fail here.
        return await connection.QuerySingleAsync<int>("SELECT CharacterRelationshipID FROM dbo.CharacterRelationships WHERE CharacterAID = @characterId AND CharacterBID = @relatedId", new { characterId, relatedId });
    }

    [Fact]
    public async Task TheCharacterListShowsTheProjectsActiveCharactersByName()
    {
        var client = app.Browser();
        var (projectId, _) = await NewStoryAsync(client);
        await app.CreateCharacterAsync(client, projectId, "Zed Marlow");
        await app.CreateCharacterAsync(client, projectId, "Abel Reed");
        var (otherProjectId, _) = await NewStoryAsync(client);
        await app.CreateCharacterAsync(client, otherProjectId, "Stranger Elsewhere");

        var list = await client.GetStringAsync($"/Characters?projectId={projectId}");

        // Names sort alphabetically, so the character created second appears first.
        Assert.True(list.IndexOf("Abel Reed") < list.IndexOf("Zed Marlow"));
        // A character from another project must not appear.
        Assert.DoesNotContain("Stranger Elsewhere", list);
        // The project page links to its character list.
        Assert.Contains($"href=\"/Characters?projectId={projectId}\">Characters</a>", await client.GetStringAsync($"/Projects/Details/{projectId}"));
    }

    [Fact]
    public async Task CreatingAndEditingACharacterSavesItsFields()
    {
        var client = app.Browser();
        var (projectId, _) = await NewStoryAsync(client);
        // The same dictionary is reused for the edit, so every field that is not changed below is
        // posted again with its first value.
        var form = CharacterForm(projectId, "Mara Quill");
        form["ShortName"] = "Mara";
        form["Sex"] = "Female";
        // The birth date is posted in ISO yyyy-MM-dd form, and the edit page shows it back in that
        // same form.
        form["BirthDate"] = "1822-03-14";
        form["Height"] = "5'6";
        form["EyeColour"] = "Grey";
        form["CharacterImportance"] = "10";
        form["ShowInQuickAddBar"] = "true";
        form["DefaultDescription"] = "Harbour pilot";
        var characterId = PlotLineApp.RedirectId(await PlotLineApp.PostFormAsync(client, $"/Characters/Create?projectId={projectId}", "/Characters/Save", form));

        // Setting CharacterID turns the second post into an update of the same row.
        form["CharacterID"] = characterId.ToString();
        form["CharacterName"] = "Mara Quill-Fenn";
        // An empty importance saves as NULL, not as 0.
        form["CharacterImportance"] = "";
        form["AgeAtSeriesStart"] = "28";
        Assert.Equal(characterId, PlotLineApp.RedirectId(await PlotLineApp.PostFormAsync(client, $"/Characters/Edit/{characterId}", "/Characters/Save", form)));

        using var connection = app.Database();
        // The tuple's fields must follow the SELECT's column order, because Dapper fills value
        // tuples by position.
        var saved = await connection.QuerySingleAsync<(string CharacterName, string ShortName, DateTime BirthDate, int AgeAtSeriesStart, string EyeColour, int? CharacterImportance, bool ShowInQuickAddBar)>(
            "SELECT CharacterName, ShortName, BirthDate, AgeAtSeriesStart, EyeColour, CharacterImportance, ShowInQuickAddBar FROM dbo.Characters WHERE CharacterID = @characterId", new { characterId });
        // ShortName, the birth date, the eye colour and the quick-add flag survive the edit
        // because the form sent them again. The new name, the age and the cleared importance show
        // that the edit was applied.
        Assert.Equal(("Mara Quill-Fenn", "Mara", new DateTime(1822, 3, 14), 28, "Grey", (int?)null, true), saved);
        var edit = await client.GetStringAsync($"/Characters/Edit/{characterId}");
        Assert.Contains("value=\"1822-03-14\"", edit);
        Assert.Contains("Harbour pilot", edit);
    }

    [Fact]
    public async Task ACharacterWithoutANameComesBackWithTheMessage()
    {
        var client = app.Browser();
        var (projectId, _) = await NewStoryAsync(client);

        var response = await PlotLineApp.PostFormAsync(client, $"/Characters/Create?projectId={projectId}", "/Characters/Save", CharacterForm(projectId, ""));

        // The form re-renders with status 200, still linking back to the project's character list,
        // and no row is written.
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        var page = await response.Content.ReadAsStringAsync();
        Assert.Contains("The Character name field is required.", page);
        Assert.Contains($"href=\"/Characters?projectId={projectId}\">Characters</a>", page);
        Assert.Equal(0, await ScalarAsync("SELECT COUNT(*) FROM dbo.Characters WHERE ProjectID = @projectId", new { projectId }));
    }

    [Fact]
    public async Task TheCharacterPageShowsAgeAppearancesAndTheLatestStateOfEachRelationship()
    {
        var client = app.Browser();
        var (projectId, sceneIds) = await NewStoryAsync(client, "The harbour", "The storm");
        var form = CharacterForm(projectId, "Tobias Fenn");
        form["AgeAtSeriesStart"] = "40";
        // AgeAtSeriesStart is 40 with no birth date, so the page shows the age-at-series-start
        // text.
        var tobiasId = PlotLineApp.RedirectId(await PlotLineApp.PostFormAsync(client, $"/Characters/Create?projectId={projectId}", "/Characters/Save", form));
        var maraId = await app.CreateCharacterAsync(client, projectId, "Mara Quill");
        // The starting relationship runs from the other character to this one, so this page must
        // show a relationship in which the character is the B side.
        var relationshipId = await SaveInitialRelationshipAsync(client, projectId, maraId, tobiasId);
        await PlotLineApp.PostSceneFormAsync(client, "AddSceneCharacter", new Dictionary<string, string>
        {
            ["SceneID"] = sceneIds[1].ToString(),
            ["CharacterID"] = tobiasId.ToString(),
            ["EmotionalState"] = "Guarded"
        });
        // An event in scene 2 changes the relationship to Strained at intensity 3. The page must
        // show this latest state in place of the starting state of Close at 7.
        await app.AddRelationshipEventAsync(client, sceneIds[1], new Dictionary<string, string> { ["CharacterRelationshipID"] = relationshipId.ToString() }, "Strained", 3);

        var page = await client.GetStringAsync($"/Characters/Details/{tobiasId}");

        Assert.Contains("40 at series start", page);
        // The appearance is labelled with the book title, the chapter, and the scene number and
        // title.
        Assert.Contains("Dawn / Ch 1 / Scene 2: The storm", page);
        Assert.Contains("Guarded", page);
        // The last three cells hold the current state, the current intensity, and the two combined
        // as text.
        Assert.Contains("<td>Strained</td>\n                        <td>3</td>\n                        <td>Strained at 3</td>", page);
        // The links to the relationship and character views under Dynamics carry the IDs in the
        // query string.
        Assert.Contains($"/Dynamics/RelationshipEvolution?characterRelationshipId={relationshipId}", page);
        Assert.Contains($"/Dynamics/CharacterArc?characterId={tobiasId}", page);
        Assert.Contains($"/Dynamics/KnowledgeTimeline?characterId={tobiasId}", page);
    }

    [Fact]
    public async Task ArchivingACharacterTakesItOffTheList()
    {
        var client = app.Browser();
        var (projectId, _) = await NewStoryAsync(client);
        var characterId = await app.CreateCharacterAsync(client, projectId, "Dropped character");

        // The projectId in the query string decides where the archive redirects.
        var response = await PlotLineApp.PostFormAsync(client, $"/Characters/Details/{characterId}", $"/Characters/Archive/{characterId}?projectId={projectId}", new Dictionary<string, string>());

        Assert.Equal($"/Characters?projectId={projectId}", response.Headers.Location!.OriginalString);
        var list = await client.GetStringAsync($"/Characters?projectId={projectId}");
        // The list shows the archived notice and no longer lists the character.
        Assert.Contains("Character archived.", list);
        Assert.DoesNotContain("Dropped character", list);
        // An archived character's details page answers 404.
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync($"/Characters/Details/{characterId}")).StatusCode);
        // The archived list shows the name, an empty second cell and two further non-empty cells.
        Assert.Matches(@"<td>Dropped character</td>\s*<td></td>\s*<td>[^<]+</td>\s*<td>[^<]+</td>", await client.GetStringAsync($"/ArchivedItems?projectId={projectId}"));
    }

    [Fact]
    public async Task AStartingStateSavedOnOneCharacterShowsOnBothAndCanBeEdited()
    {
        var client = app.Browser();
        var (projectId, _) = await NewStoryAsync(client);
        var maraId = await app.CreateCharacterAsync(client, projectId, "Mara Quill");
        var tobiasId = await app.CreateCharacterAsync(client, projectId, "Tobias Fenn");

        // The relationship is saved from one character's side only.
        var relationshipId = await SaveInitialRelationshipAsync(client, projectId, maraId, tobiasId);

        using var connection = app.Database();
        var saved = await connection.QuerySingleAsync<(bool IsInitialRelationship, int InitialIntensity, bool IsReciprocal, bool ReaderInitiallyKnows)>(
            "SELECT IsInitialRelationship, InitialIntensity, IsReciprocal, ReaderInitiallyKnows FROM dbo.CharacterRelationships WHERE CharacterRelationshipID = @relationshipId", new { relationshipId });
        // The form sets IsInitialRelationship, and the intensity of 7, reciprocal true and
        // reader-knows false are stored as posted.
        Assert.Equal((true, 7, true, false), saved);
        // Both characters' pages carry the same editable form, with the relationship's ID hidden
        // so that a save updates it.
        foreach (var page in new[] { await client.GetStringAsync($"/Characters/Details/{maraId}"), await client.GetStringAsync($"/Characters/Details/{tobiasId}") })
        {
            Assert.Contains("Taught her the channels", page);
            Assert.Contains($"<input type=\"hidden\" name=\"CharacterRelationshipID\" value=\"{relationshipId}\" />", page);
            // The intensity slider runs from 1 to 10 and shows the stored 7.
            Assert.Contains("<input class=\"form-range\" name=\"InitialIntensity\" type=\"range\" min=\"1\" max=\"10\" step=\"1\" value=\"7\"", page);
            // The box comes before its hidden false, so that a ticked box posts true first.
            Assert.Contains("name=\"IsReciprocal\" type=\"checkbox\" value=\"true\" checked=\"checked\" />\n                                            <input type=\"hidden\" name=\"IsReciprocal\" value=\"false\" />", page);
        }

        // A second starting state for the same pair and type updates the first.
        await SaveInitialRelationshipAsync(client, projectId, maraId, tobiasId);
        // Counting across the whole project catches a second row in either character order.
        Assert.Equal(1, await ScalarAsync("SELECT COUNT(*) FROM dbo.CharacterRelationships WHERE ProjectID = @projectId", new { projectId }));
    }

    [Fact]
    public async Task ArchivingARelationshipTakesItOffTheCharacterPage()
    {
        var client = app.Browser();
        var (projectId, _) = await NewStoryAsync(client);
        var maraId = await app.CreateCharacterAsync(client, projectId, "Mara Quill");
        var relationshipId = await SaveInitialRelationshipAsync(client, projectId, maraId, await app.CreateCharacterAsync(client, projectId, "Tobias Fenn"));

        // The characterId in the query string decides which character page the archive redirects
        // to.
        var response = await PlotLineApp.PostFormAsync(client, $"/Characters/Details/{maraId}", $"/Characters/ArchiveRelationship/{relationshipId}?characterId={maraId}", new Dictionary<string, string>());

        Assert.Equal($"/Characters/Details/{maraId}", response.Headers.Location!.OriginalString);
        var page = await client.GetStringAsync($"/Characters/Details/{maraId}");
        Assert.Contains("Relationship archived.", page);
        Assert.DoesNotContain("Taught her the channels", page);
        // With its only relationship archived, the page shows its empty text.
        Assert.Contains("No relationships yet.", page);
        // The archived list names the relationship by both characters joined with "and".
        Assert.Matches(@"<td>Mara Quill and Tobias Fenn</td>\s*<td>[^<]+</td>\s*<td>[^<]+</td>\s*<td>[^<]+</td>", await client.GetStringAsync($"/ArchivedItems?projectId={projectId}"));
    }

    [Fact]
    public async Task ASceneCharacterIsAddedUpdatedAndRemovedAndTheScenesPovFollowsTheirRole()
    {
        var client = app.Browser();
        var (projectId, sceneIds) = await NewStoryAsync(client, "The harbour");
        var sceneId = sceneIds[0];
        var characterId = await app.CreateCharacterAsync(client, projectId, "Mara Quill");
        // Role IDs are looked up by name. POV Character and Main Participant are the two roles
        // this test moves between.
        var povRole = await app.LookupIdAsync("CharacterRoleInSceneTypes", "CharacterRoleInSceneTypeID", "TypeName", "POV Character");
        var mainRole = await app.LookupIdAsync("CharacterRoleInSceneTypes", "CharacterRoleInSceneTypeID", "TypeName", "Main Participant");
        using var connection = app.Database();

        var response = await PlotLineApp.PostSceneFormAsync(client, "AddSceneCharacter", new Dictionary<string, string>
        {
            ["SceneID"] = sceneId.ToString(),
            ["CharacterID"] = characterId.ToString(),
            ["RoleInSceneTypeID"] = povRole.ToString(),
            ["PresenceTypeID"] = (await app.LookupIdAsync("PresenceTypes", "PresenceTypeID", "TypeName", "Present")).ToString(),
            ["OutfitDescription"] = "Oilskin coat"
        });
        // Scene-form actions redirect to the scene's edit page when no return project is posted.
        Assert.Equal($"/Scenes/Edit/{sceneId}", response.Headers.Location!.OriginalString);
        var sceneCharacterId = await connection.QuerySingleAsync<int>("SELECT SceneCharacterID FROM dbo.SceneCharacters WHERE SceneID = @sceneId AND CharacterID = @characterId", new { sceneId, characterId });
        // Adding the character with the POV role also sets the scene's POVCharacterID to that
        // character.
        Assert.Equal(characterId, await connection.ExecuteScalarAsync<int?>("SELECT POVCharacterID FROM dbo.Scenes WHERE SceneID = @sceneId", new { sceneId }));

        // This update omits OutfitDescription.
        await PlotLineApp.PostSceneFormAsync(client, "UpdateSceneCharacter", new Dictionary<string, string>
        {
            ["SceneCharacterID"] = sceneCharacterId.ToString(),
            ["SceneID"] = sceneId.ToString(),
            ["RoleInSceneTypeID"] = mainRole.ToString(),
            ["EmotionalState"] = "Wary",
            ["KnowledgeNotes"] = "Saw the cut rope"
        });
        var updated = await connection.QuerySingleAsync<(int RoleInSceneTypeID, string EmotionalState, string? OutfitDescription)>(
            "SELECT RoleInSceneTypeID, EmotionalState, OutfitDescription FROM dbo.SceneCharacters WHERE SceneCharacterID = @sceneCharacterId", new { sceneCharacterId });
        // OutfitDescription was not posted and is now NULL, so the update writes every field from
        // the form rather than only the ones posted.
        Assert.Equal((mainRole, "Wary", (string?)null), updated);
        // Moving the character out of the POV role clears the scene's POVCharacterID.
        Assert.Null(await connection.ExecuteScalarAsync<int?>("SELECT POVCharacterID FROM dbo.Scenes WHERE SceneID = @sceneId", new { sceneId }));

        // Delete actions take lower-case id and sceneId fields rather than the model's property
        // names.
        await PlotLineApp.PostSceneFormAsync(client, "DeleteSceneCharacter", new Dictionary<string, string> { ["id"] = sceneCharacterId.ToString(), ["sceneId"] = sceneId.ToString() });
        Assert.Equal(0, await ScalarAsync("SELECT COUNT(*) FROM dbo.SceneCharacters WHERE SceneID = @sceneId", new { sceneId }));
    }

    [Fact]
    public async Task ANewCharacterNamedInTheSceneFormJoinsTheProjectAndTheScene()
    {
        var client = app.Browser();
        var (projectId, sceneIds) = await NewStoryAsync(client, "The harbour");

        var response = await PlotLineApp.PostSceneFormAsync(client, "AddSceneCharacter", new Dictionary<string, string>
        {
            ["SceneID"] = sceneIds[0].ToString(),
            ["NewCharacterName"] = "  Harbourmaster Crane ",
            ["ReturnProjectID"] = projectId.ToString()
        });

        // With ReturnProjectID set, the redirect goes to the timeline for that project with this
        // scene selected.
        Assert.Equal($"/Timeline?projectId={projectId}&selectedSceneId={sceneIds[0]}", response.Headers.Location!.OriginalString);
        // The name is saved without the spaces around it.
        Assert.Contains(">Harbourmaster Crane</a>", await client.GetStringAsync($"/Characters?projectId={projectId}"));
        Assert.Equal(1, await ScalarAsync(
            "SELECT COUNT(*) FROM dbo.SceneCharacters sc JOIN dbo.Characters c ON c.CharacterID = sc.CharacterID WHERE sc.SceneID = @sceneId AND c.CharacterName = 'Harbourmaster Crane'",
            new { sceneId = sceneIds[0] }));
    }

    [Fact]
    public async Task AddingACharacterTwiceOrNoCharacterToASceneIsRejected()
    {
        var client = app.Browser();
        var (projectId, sceneIds) = await NewStoryAsync(client, "The harbour");
        var characterId = await app.CreateCharacterAsync(client, projectId, "Mara Quill");
        // The same form is posted twice.
        var form = new Dictionary<string, string> { ["SceneID"] = sceneIds[0].ToString(), ["CharacterID"] = characterId.ToString() };
        await PlotLineApp.PostSceneFormAsync(client, "AddSceneCharacter", form);

        var again = await PlotLineApp.PostSceneFormAsync(client, "AddSceneCharacter", form);
        // An empty NewCharacterName with no CharacterID names nobody.
        var nobody = await PlotLineApp.PostSceneFormAsync(client, "AddSceneCharacter", new Dictionary<string, string> { ["SceneID"] = sceneIds[0].ToString(), ["NewCharacterName"] = "" });

        Assert.Equal($"/Scenes/Edit/{sceneIds[0]}", again.Headers.Location!.OriginalString);
        Assert.Equal($"/Scenes/Edit/{sceneIds[0]}", nobody.Headers.Location!.OriginalString);
        // Both rejections redirect to the scene editor just like a success, so only the counts
        // show that nothing was added: one scene character and one project character.
        Assert.Equal(1, await ScalarAsync("SELECT COUNT(*) FROM dbo.SceneCharacters WHERE SceneID = @sceneId", new { sceneId = sceneIds[0] }));
        Assert.Equal(1, await ScalarAsync("SELECT COUNT(*) FROM dbo.Characters WHERE ProjectID = @projectId", new { projectId }));
    }

    [Fact]
    public async Task AnAttributeChangeInASceneShowsInTheCharacterHistory()
    {
        var client = app.Browser();
        var (projectId, sceneIds) = await NewStoryAsync(client, "The harbour", "The storm");
        var characterId = await app.CreateCharacterAsync(client, projectId, "Mara Quill");

        var response = await PlotLineApp.PostSceneFormAsync(client, "AddCharacterAttributeEvent", new Dictionary<string, string>
        {
            ["SceneID"] = sceneIds[1].ToString(),
            ["CharacterID"] = characterId.ToString(),
            ["CharacterAttributeTypeID"] = (await app.LookupIdAsync("CharacterAttributeTypes", "CharacterAttributeTypeID", "TypeName", "Injury")).ToString(),
            ["AttributeValue"] = "Broken wrist",
            ["Description"] = "Fell from the mast"
        });

        Assert.Equal($"/Scenes/Edit/{sceneIds[1]}", response.Headers.Location!.OriginalString);
        var page = await client.GetStringAsync($"/Characters/Details/{characterId}");
        // The history row lists the scene, the attribute type and its value.
        Assert.Contains("<td>Dawn / Ch 1 / Scene 2: The storm</td>\n                        <td>Injury</td>\n                        <td>Broken wrist</td>", page);
    }

    [Fact]
    public async Task KnowledgeLearnedInASceneShowsOnTheCharacterPageUntilRemoved()
    {
        var client = app.Browser();
        var (projectId, sceneIds) = await NewStoryAsync(client, "The harbour");
        var characterId = await app.CreateCharacterAsync(client, projectId, "Mara Quill");
        var threadTitle = PlotLineApp.Unique("Who cut the rope?");
        // The thread title gets a unique suffix, and the character page must show the knowledge
        // summary beside that exact title.
        await app.AddKnowledgeAsync(client, sceneIds[0], characterId, await app.CreatePlotThreadAsync(projectId, threadTitle), "Suspects");
        Assert.Contains($"<td>Suspects</td>\n                    <td>{threadTitle}</td>", await client.GetStringAsync($"/Characters/Details/{characterId}"));

        // ScalarAsync works here because the character has only one knowledge row.
        var knowledgeId = await ScalarAsync("SELECT CharacterKnowledgeID FROM dbo.CharacterKnowledge WHERE CharacterID = @characterId", new { characterId });
        var response = await PlotLineApp.PostSceneFormAsync(client, "DeleteCharacterKnowledge", new Dictionary<string, string> { ["id"] = knowledgeId.ToString(), ["sceneId"] = sceneIds[0].ToString() });

        Assert.Equal($"/Scenes/Edit/{sceneIds[0]}", response.Headers.Location!.OriginalString);
        // After the deletion the page falls back to its empty text.
        Assert.Contains("Nothing learned yet.", await client.GetStringAsync($"/Characters/Details/{characterId}"));
    }

    [Fact]
    public async Task ARelationshipEventOnAnExistingRelationshipCanBeRemoved()
    {
        var client = app.Browser();
        var (projectId, sceneIds) = await NewStoryAsync(client, "The storm");
        var maraId = await app.CreateCharacterAsync(client, projectId, "Mara Quill");
        var relationshipId = await SaveInitialRelationshipAsync(client, projectId, maraId, await app.CreateCharacterAsync(client, projectId, "Tobias Fenn"));

        // Adds an event on the existing relationship that sets it to Broken at intensity 1.
        await app.AddRelationshipEventAsync(client, sceneIds[0], new Dictionary<string, string> { ["CharacterRelationshipID"] = relationshipId.ToString() }, "Broken", 1);
        Assert.Contains("Broken at 1", await client.GetStringAsync($"/Characters/Details/{maraId}"));

        var eventId = await ScalarAsync("SELECT RelationshipEventID FROM dbo.RelationshipEvents WHERE CharacterRelationshipID = @relationshipId", new { relationshipId });
        await PlotLineApp.PostSceneFormAsync(client, "DeleteRelationshipEvent", new Dictionary<string, string> { ["id"] = eventId.ToString(), ["sceneId"] = sceneIds[0].ToString() });

        var page = await client.GetStringAsync($"/Characters/Details/{maraId}");
        Assert.DoesNotContain("Broken at 1", page);
        // Removing its only event empties the relationship's list of changes.
        Assert.Contains("No relationship changes yet.", page);
    }

    [Fact]
    public async Task ARelationshipEventForANewPairCreatesThePairOnce()
    {
        var client = app.Browser();
        var (projectId, sceneIds) = await NewStoryAsync(client, "The harbour", "The storm");
        var maraId = await app.CreateCharacterAsync(client, projectId, "Mara Quill");
        var adaId = await app.CreateCharacterAsync(client, projectId, "Ada Lark");

        // The second event names the same two characters in reverse order.
        await app.AddRelationshipEventAsync(client, sceneIds[0], await app.PairAsync(maraId, adaId));
        await app.AddRelationshipEventAsync(client, sceneIds[1], await app.PairAsync(adaId, maraId));

        using var connection = app.Database();
        // The row is found using the first event's order, A then B. QuerySingleAsync would throw
        // if the reversed event had created a second row.
        var relationship = await connection.QuerySingleAsync<(int CharacterRelationshipID, int ProjectID, bool IsInitialRelationship)>(
            "SELECT CharacterRelationshipID, ProjectID, IsInitialRelationship FROM dbo.CharacterRelationships WHERE CharacterAID = @maraId AND CharacterBID = @adaId", new { maraId, adaId });
        // A pair created by an event belongs to the project and is not a starting relationship.
        Assert.Equal((projectId, false), (relationship.ProjectID, relationship.IsInitialRelationship));
        // Both events are attached to the single relationship.
        Assert.Equal(2, await ScalarAsync("SELECT COUNT(*) FROM dbo.RelationshipEvents WHERE CharacterRelationshipID = @id", new { id = relationship.CharacterRelationshipID }));
        Assert.Contains("<td>Rival</td>", await client.GetStringAsync($"/Characters/Details/{adaId}"));
    }

    [Fact]
    public void DisplayAgeCountsYearsFromTheBirthDateToTheScenesStartOrGivesTheAgeAtSeriesStart()
    {
        // DisplayAge is called directly on the service, resolved from a scope that is disposed at
        // the end of the test.
        using var scope = app.Services.CreateScope();
        var characters = scope.ServiceProvider.GetRequiredService<ICharacterService>();
        // Born on 14 March 1822, and also given an age at series start of 30.
        var born = new Character { BirthDate = new DateTime(1822, 3, 14), AgeAtSeriesStart = 30 };

        // One hour before the birthday the age is still 27: 1850 minus 1822 gives 28, less one
        // because 14 March has not yet been reached.
        Assert.Equal("27", characters.DisplayAge(born, new DateTime(1850, 3, 13, 23, 0, 0)));
        // On the birthday itself the age reaches 28.
        Assert.Equal("28", characters.DisplayAge(born, new DateTime(1850, 3, 14, 9, 0, 0)));
        // Without a scene date the birth date is not used, and the age at series start is shown.
        Assert.Equal("30 at series start", characters.DisplayAge(born));
        // With no birth date, the age at series start is shown even when a date is given.
        Assert.Equal("40 at series start", characters.DisplayAge(new Character { AgeAtSeriesStart = 40 }, new DateTime(1850, 3, 14)));
        // With neither value the text is Unknown.
        Assert.Equal("Unknown", characters.DisplayAge(new Character(), new DateTime(1850, 3, 14)));
    }

    [Fact]
    public async Task UnknownCharactersAndProjectsAreNotFound()
    {
        var client = app.Browser();

        // Each route gets ID 0, which no character or project has here, so all four answer 404.
        foreach (var url in new[] { "/Characters?projectId=0", "/Characters/Create?projectId=0", "/Characters/Edit/0", "/Characters/Details/0" })
        {
            Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync(url)).StatusCode);
        }
    }
}
