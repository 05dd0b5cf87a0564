/*
 * Drives the running program through an in-memory HTTP client with redirects turned off, so that
 * each Save's redirect can be read for the new row's id. Form helpers first fetch a page to get
 * its antiforgery token and then post. Other helpers read lookup ids, or insert rows straight into
 * the database, each on a fresh connection built from the app's DefaultConnection string. The
 * create helpers chain project, book, chapter and scene, and each one's id feeds the next. The
 * collection fixture at the end gives every test class in the collection one shared instance.
 */
using System.Net;
using System.Text.RegularExpressions;
using Dapper;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using MySqlConnector;

namespace PlotLine.Tests;

/// <summary>
/// The program as a browser meets it, over HTTP, against the MariaDB database that the core
/// script created. Tests make the rows they need under unique names.
/// </summary>
public sealed class PlotLineApp : WebApplicationFactory<Program>
{
    /// <summary>
    /// With redirects followed, the client would return the Details page's 200, and RedirectId
    /// needs the raw 302 and its Location header.
    /// </summary>
    public HttpClient Browser() => CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = false });

    /// <summary>
    /// Each call builds a new connection from the host's own configuration; callers dispose it with
    /// using, and Dapper opens it for the query when it is closed.
    /// </summary>
    public MySqlConnection Database() =>
        new(Services.GetRequiredService<IConfiguration>().GetConnectionString("DefaultConnection"));

    /// <summary>
    /// The "N" format gives 32 hex digits with no hyphens, so Unique("Saga") is "Saga " plus 32
    /// characters, and names stay apart across runs in the shared database.
    /// </summary>
    public static string Unique(string name) => $"{name} {Guid.NewGuid():N}";

    /// <summary>
    /// Opens the form page, then posts the fields with the page's antiforgery token, as a browser
    /// submitting the form would.
    /// </summary>
    public static async Task<HttpResponseMessage> PostFormAsync(HttpClient client, string formPage, string action, IDictionary<string, string> fields)
    {
        var page = await client.GetStringAsync(formPage);
        // The pattern needs the attributes in the order name, type, value; with no match,
        // Groups[1].Value is an empty string, and an empty token is posted.
        var token = Regex.Match(page, "name=\"__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)\"").Groups[1].Value;
        // The fields are copied first, so the caller's dictionary is left unchanged, and a token
        // key among the fields is overwritten.
        var body = new Dictionary<string, string>(fields) { ["__RequestVerificationToken"] = token };
        return await client.PostAsync(action, new FormUrlEncodedContent(body));
    }

    /// <summary>
    /// The id at the end of a redirect to a Details page.
    /// </summary>
    public static int RedirectId(HttpResponseMessage response)
    {
        Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
        // Takes the last path segment, so "/Projects/Details/42" gives 42; a trailing slash or a
        // query string would make int.Parse throw.
        return int.Parse(response.Headers.Location!.OriginalString.Split('/').Last());
    }

    /// <summary>
    /// The id is posted as "0" for a new row; presetKey defaults to "Custom" unless a test picks a
    /// genre preset.
    /// </summary>
    public async Task<int> CreateProjectAsync(HttpClient client, string name, string presetKey = "Custom") =>
        RedirectId(await PostFormAsync(client, "/Projects/Create", "/Projects/Save", new Dictionary<string, string>
        {
            ["ProjectID"] = "0",
            ["ProjectName"] = name,
            ["GenreMetricPresetKey"] = presetKey,
            ["Description"] = "A series"
        }));

    public async Task<int> CreateBookAsync(HttpClient client, int projectId, string title, int number = 1) =>
        RedirectId(await PostFormAsync(client, $"/Books/Create?projectId={projectId}", "/Books/Save", new Dictionary<string, string>
        {
            ["BookID"] = "0",
            ["ProjectID"] = projectId.ToString(),
            ["BookTitle"] = title,
            ["BookNumber"] = number.ToString(),
            ["Description"] = "First volume"
        }));

    /// <summary>
    /// The status name is resolved to its id before the form is posted; every chapter made here is
    /// number 1.
    /// </summary>
    public async Task<int> CreateChapterAsync(HttpClient client, int bookId, string title, string status = "Planned")
    {
        var statusId = await RevisionStatusIdAsync(status);
        return RedirectId(await PostFormAsync(client, $"/Chapters/Create?bookId={bookId}", "/Chapters/Save", new Dictionary<string, string>
        {
            ["ChapterID"] = "0",
            ["BookID"] = bookId.ToString(),
            ["ChapterNumber"] = "1",
            ["ChapterTitle"] = title,
            ["RevisionStatusID"] = statusId.ToString(),
            ["Summary"] = "Opening"
        }));
    }

    /// <summary>
    /// Builds a whole fresh hierarchy under a unique project name and returns all three ids, so a
    /// test can reach any level.
    /// </summary>
    public async Task<(int ProjectId, int BookId, int ChapterId)> CreateChapterInNewProjectAsync(HttpClient client)
    {
        var projectId = await CreateProjectAsync(client, Unique("Saga"));
        var bookId = await CreateBookAsync(client, projectId, "Dawn");
        return (projectId, bookId, await CreateChapterAsync(client, bookId, "Arrival"));
    }

    /// <summary>
    /// Saves a new scene through the scene form, exactly timed and planned; fields add to the
    /// form's values or replace them.
    /// </summary>
    public async Task<int> CreateSceneAsync(HttpClient client, int chapterId, string title, IDictionary<string, string>? fields = null)
    {
        // This connection only serves the TimeModes lookup; RevisionStatusIdAsync opens its own.
        using var connection = Database();
        var form = new Dictionary<string, string>
        {
            ["SceneID"] = "0",
            ["ChapterID"] = chapterId.ToString(),
            ["SceneNumber"] = "1",
            ["SceneTitle"] = title,
            ["TimeModeID"] = (await connection.QuerySingleAsync<int>("SELECT TimeModeID FROM dbo.TimeModes WHERE TimeModeName = 'Exact'")).ToString(),
            ["TimeConfidenceID"] = "1",
            ["RevisionStatusID"] = (await RevisionStatusIdAsync("Planned")).ToString()
        };
        // A null fields argument behaves as no overrides, and each given key replaces or adds a
        // form value; passing SceneTitle, for example, replaces title.
        foreach (var field in fields ?? new Dictionary<string, string>())
        {
            form[field.Key] = field.Value;
        }

        return RedirectId(await PostFormAsync(client, $"/Scenes/Create?chapterId={chapterId}", "/Scenes/Save", form));
    }

    /// <summary>
    /// One id read straight from the database, such as a lookup row's id by its name.
    /// </summary>
    public async Task<int> QueryIdAsync(string sql, object? parameters = null)
    {
        using var connection = Database();
        // QuerySingleAsync throws unless exactly one row comes back, so a misspelt lookup name
        // fails the test right here.
        return await connection.QuerySingleAsync<int>(sql, parameters);
    }

    /// <summary>
    /// A scene in a new book and chapter of the project. Scenes get their own pages later; here
    /// the row is written straight to the table.
    /// </summary>
    public async Task<int> InsertSceneInNewChapterAsync(HttpClient client, int projectId, string title, int? primaryLocationId = null)
    {
        // Each call makes another book titled "Dawn", numbered 1, so two calls in one project give
        // two books with the same number.
        var chapterId = await CreateChapterAsync(client, await CreateBookAsync(client, projectId, "Dawn"), "Arrival");
        using var connection = Database();
        // RETURNING makes MariaDB hand back the generated SceneID from the INSERT itself, and the
        // lookup ids are fixed at 1.
        return await connection.QuerySingleAsync<int>(
            @"INSERT INTO dbo.Scenes (ChapterID, SceneNumber, SortOrder, SceneTitle, TimeModeID, TimeConfidenceID, RevisionStatusID, PrimaryLocationID)
              VALUES (@chapterId, 1, 1, @title, 1, 1, 1, @primaryLocationId) RETURNING SceneID",
            new { chapterId, title, primaryLocationId });
    }

    public async Task<int> RevisionStatusIdAsync(string name)
    {
        using var connection = Database();
        // The name is matched exactly and must name exactly one status, or the query throws.
        return await connection.QuerySingleAsync<int>("SELECT RevisionStatusID FROM dbo.RevisionStatuses WHERE StatusName = @name", new { name });
    }

    public async Task<int> LookupIdAsync(string table, string idColumn, string nameColumn, string name)
    {
        using var connection = Database();
        // Table and column names are pasted into the SQL text, and only the name is a parameter,
        // so callers must pass real identifiers from the dbo schema.
        return await connection.QuerySingleAsync<int>($"SELECT {idColumn} FROM dbo.{table} WHERE {nameColumn} = @name", new { name });
    }

    /// <summary>
    /// Scenes get their editor with another issue; here they are written straight to the table, in
    /// the order given.
    /// </summary>
    public async Task<int[]> CreateScenesAsync(int chapterId, params string[] titles)
    {
        using var connection = Database();
        var sceneIds = new List<int>();
        // The counter starts at 1 and serves as both SceneNumber and SortOrder; ("A", "B") gives A
        // 1 and B 2, and no titles gives an empty array.
        for (var number = 1; number <= titles.Length; number++)
        {
            sceneIds.Add(await connection.QuerySingleAsync<int>(
                @"INSERT INTO dbo.Scenes (ChapterID, SceneNumber, SortOrder, SceneTitle, TimeModeID, TimeConfidenceID, RevisionStatusID)
                  VALUES (@chapterId, @number, @number, @title, 1, 1, 1) RETURNING SceneID",
                new { chapterId, number, title = titles[number - 1] }));
        }

        return sceneIds.ToArray();
    }

    /// <summary>
    /// The importance defaults to an empty string, which is posted as an empty field.
    /// </summary>
    public async Task<int> CreateCharacterAsync(HttpClient client, int projectId, string name, string importance = "") =>
        RedirectId(await PostFormAsync(client, $"/Characters/Create?projectId={projectId}", "/Characters/Save", new Dictionary<string, string>
        {
            ["CharacterID"] = "0",
            ["ProjectID"] = projectId.ToString(),
            ["CharacterName"] = name,
            ["CharacterImportance"] = importance
        }));

    /// <summary>
    /// Posts one of the scene editor's forms; any page's antiforgery token will do.
    /// </summary>
    public static Task<HttpResponseMessage> PostSceneFormAsync(HttpClient client, string action, IDictionary<string, string> fields) =>
        PostFormAsync(client, "/Projects/Create", $"/Scenes/{action}", fields);

    /// <summary>
    /// A relationship change in a scene, for the relationship or the new pair the fields name.
    /// </summary>
    public async Task<HttpResponseMessage> AddRelationshipEventAsync(HttpClient client, int sceneId, IDictionary<string, string> relationship, string state = "Strained", int intensity = 3) =>
        await PostSceneFormAsync(client, "AddRelationshipEvent", new Dictionary<string, string>(relationship)
        {
            ["SceneID"] = sceneId.ToString(),
            ["RelationshipStateID"] = (await LookupIdAsync("RelationshipStates", "RelationshipStateID", "StateName", state)).ToString(),
            ["Intensity"] = intensity.ToString(),
            ["IsKnownToOtherCharacter"] = "true",
            ["Description"] = $"{state} at {intensity}"
        });

    /// <summary>
    /// The pair's ids and relationship type are returned as form fields, ready to be passed as the
    /// relationship argument of AddRelationshipEventAsync.
    /// </summary>
    public async Task<Dictionary<string, string>> PairAsync(int characterAId, int characterBId, string type = "Rival") => new()
    {
        ["CharacterAID"] = characterAId.ToString(),
        ["CharacterBID"] = characterBId.ToString(),
        ["RelationshipTypeID"] = (await LookupIdAsync("RelationshipTypes", "RelationshipTypeID", "TypeName", type)).ToString()
    };

    /// <summary>
    /// Every call makes a new plot line named 'Sabotage', and title names only the thread.
    /// </summary>
    public async Task<int> CreatePlotThreadAsync(int projectId, string title)
    {
        using var connection = Database();
        // Both INSERTs run as one command; LAST_INSERT_ID() ties the thread to the plot line just
        // inserted, and RETURNING yields the thread's id.
        return await connection.QuerySingleAsync<int>(
            @"INSERT INTO dbo.PlotLines (ProjectID, PlotLineName, PlotLineTypeID) VALUES (@projectId, 'Sabotage', 1);
              INSERT INTO dbo.PlotThreads (PlotLineID, ThreadTitle, ThreadTypeID, ThreadStatusID) VALUES (LAST_INSERT_ID(), @title, 1, 1) RETURNING PlotThreadID",
            new { projectId, title });
    }

    /// <summary>
    /// The knowledge state is looked up by name, and the description records the state and scene
    /// for later reading.
    /// </summary>
    public async Task<HttpResponseMessage> AddKnowledgeAsync(HttpClient client, int sceneId, int characterId, int plotThreadId, string state) =>
        await PostSceneFormAsync(client, "AddCharacterKnowledge", new Dictionary<string, string>
        {
            ["SceneID"] = sceneId.ToString(),
            ["CharacterID"] = characterId.ToString(),
            ["PlotThreadID"] = plotThreadId.ToString(),
            ["KnowledgeStateID"] = (await LookupIdAsync("KnowledgeStates", "KnowledgeStateID", "StateName", state)).ToString(),
            ["Description"] = $"{state} in scene {sceneId}"
        });
}

/// <summary>
/// xUnit builds one PlotLineApp for all test classes in this collection and disposes it once they
/// finish, so the server and database are shared.
/// </summary>
[CollectionDefinition(nameof(PlotLineApp))]
public sealed class PlotLineAppCollection : ICollectionFixture<PlotLineApp>
{
}
