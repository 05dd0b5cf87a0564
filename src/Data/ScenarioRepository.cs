/*
 * Drives scenario work through stored procedures: listing, fetching and creating scenarios,
 * loading a timeline, moving scenes, validating, comparing, applying to main and archiving.
 * Timeline and comparison calls read several result sets from one command and hand them back as
 * tuples of lists. Each method uses its own connection, and the repository enforces no order
 * between moving, validating, comparing and applying.
 */
using System.Data;
using Dapper;
using PlotLine.Data;
using PlotLine.Models;

namespace PlotLine.Data;

public sealed class ScenarioRepository : IScenarioRepository
{
    private readonly ISqlConnectionFactory _connectionFactory;

    public ScenarioRepository(ISqlConnectionFactory connectionFactory)
    {
        _connectionFactory = connectionFactory;
    }

    public async Task<IReadOnlyList<Scenario>> ListAsync(int projectId)
    {
        using var connection = _connectionFactory.CreateConnection();
        var rows = await connection.QueryAsync<Scenario>("dbo.Scenario_List", new { ProjectID = projectId }, commandType: CommandType.StoredProcedure);
        return rows.ToList();
    }

    public async Task<Scenario?> GetAsync(int scenarioId)
    {
        using var connection = _connectionFactory.CreateConnection();
        return await connection.QuerySingleOrDefaultAsync<Scenario>("dbo.Scenario_Get", new { ScenarioID = scenarioId }, commandType: CommandType.StoredProcedure);
    }

    /// <summary>
    /// bookId may be null and is then sent as a database null. The return value is the integer in
    /// the procedure's single row, and QuerySingleAsync throws if no row or several come back.
    /// </summary>
    public async Task<int> CreateAsync(int projectId, int? bookId, string scenarioName, string? description)
    {
        using var connection = _connectionFactory.CreateConnection();
        return await connection.QuerySingleAsync<int>("dbo.Scenario_Create", new { ProjectID = projectId, BookID = bookId, ScenarioName = scenarioName, Description = description }, commandType: CommandType.StoredProcedure);
    }

    public async Task<(IReadOnlyList<Book> Books, IReadOnlyList<Chapter> Chapters, IReadOnlyList<ScenarioScene> Scenes, IReadOnlyList<ScenarioWarning> Warnings)> GetTimelineAsync(int scenarioId)
    {
        using var connection = _connectionFactory.CreateConnection();
        // The grid reader and the connection stay open until the method ends. The four ReadAsync
        // calls consume result sets strictly in order, so they must match the order
        // Scenario_Timeline emits them: books, chapters, scenes, then warnings. Swapping two reads
        // would map one set's columns onto the wrong type.
        using var result = await connection.QueryMultipleAsync("dbo.Scenario_Timeline", new { ScenarioID = scenarioId }, commandType: CommandType.StoredProcedure);
        var books = (await result.ReadAsync<Book>()).ToList();
        var chapters = (await result.ReadAsync<Chapter>()).ToList();
        var scenes = (await result.ReadAsync<ScenarioScene>()).ToList();
        var warnings = (await result.ReadAsync<ScenarioWarning>()).ToList();
        return (books, chapters, scenes, warnings);
    }

    /// <summary>
    /// position is a free string forwarded untouched, as are the optional anchor scene and target
    /// chapter. This method neither checks them nor returns anything.
    /// </summary>
    public async Task MoveSceneAsync(int scenarioId, int sceneId, int? anchorSceneId, int? targetChapterId, string position)
    {
        using var connection = _connectionFactory.CreateConnection();
        await connection.ExecuteAsync("dbo.Scenario_MoveScene", new { ScenarioID = scenarioId, SceneID = sceneId, AnchorSceneID = anchorSceneId, TargetChapterID = targetChapterId, Position = position }, commandType: CommandType.StoredProcedure);
    }

    /// <summary>
    /// Returns the integer from the procedure's single row. Dapper throws if no row or several come
    /// back.
    /// </summary>
    public async Task<int> ValidateAsync(int scenarioId)
    {
        using var connection = _connectionFactory.CreateConnection();
        return await connection.QuerySingleAsync<int>("dbo.Scenario_Validate", new { ScenarioID = scenarioId }, commandType: CommandType.StoredProcedure);
    }

    public async Task<(IReadOnlyList<ScenarioComparisonRow> Rows, IReadOnlyList<ScenarioWarning> Warnings)> CompareAsync(int scenarioId)
    {
        using var connection = _connectionFactory.CreateConnection();
        // The timeline's ordered-read rule holds here as well: comparison rows are read first,
        // then warnings.
        using var result = await connection.QueryMultipleAsync("dbo.Scenario_Compare", new { ScenarioID = scenarioId }, commandType: CommandType.StoredProcedure);
        var rows = (await result.ReadAsync<ScenarioComparisonRow>()).ToList();
        var warnings = (await result.ReadAsync<ScenarioWarning>()).ToList();
        return (rows, warnings);
    }

    public async Task ApplyAsync(int scenarioId)
    {
        using var connection = _connectionFactory.CreateConnection();
        await connection.ExecuteAsync("dbo.Scenario_ApplyToMain", new { ScenarioID = scenarioId }, commandType: CommandType.StoredProcedure);
    }

    public async Task ArchiveAsync(int scenarioId)
    {
        using var connection = _connectionFactory.CreateConnection();
        await connection.ExecuteAsync("dbo.Scenario_Archive", new { ScenarioID = scenarioId }, commandType: CommandType.StoredProcedure);
    }
}
