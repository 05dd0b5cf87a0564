/*
 * Handles scene dependencies: loading the dependency-type lookup, listing dependencies for one
 * scene or for a project, fetching counts, saving and archiving. Each call opens and disposes its
 * own connection and maps procedure rows onto model types by column name.
 */
using System.Data;
using Dapper;
using PlotLine.Data;
using PlotLine.Models;

namespace PlotLine.Data;

public sealed class SceneDependencyRepository : ISceneDependencyRepository
{
    private readonly ISqlConnectionFactory _connectionFactory;

    public SceneDependencyRepository(ISqlConnectionFactory connectionFactory)
    {
        _connectionFactory = connectionFactory;
    }

    /// <summary>
    /// Only one result set is read, and only DependencyTypes is set on the returned lookup object.
    /// </summary>
    public async Task<SceneDependencyLookupData> GetLookupsAsync()
    {
        using var connection = _connectionFactory.CreateConnection();
        var rows = await connection.QueryAsync<SceneDependencyType>("dbo.SceneDependencyLookup_All", commandType: CommandType.StoredProcedure);
        return new SceneDependencyLookupData { DependencyTypes = rows.ToList() };
    }

    public async Task<IReadOnlyList<SceneDependency>> ListBySceneAsync(int sceneId)
    {
        using var connection = _connectionFactory.CreateConnection();
        var rows = await connection.QueryAsync<SceneDependency>("dbo.SceneDependency_ListByScene", new { SceneID = sceneId }, commandType: CommandType.StoredProcedure);
        return rows.ToList();
    }

    /// <summary>
    /// bookId is optional and is sent as null when absent. Whether null widens the list to the
    /// whole project is decided by the procedure.
    /// </summary>
    public async Task<IReadOnlyList<SceneDependency>> ListByProjectAsync(int projectId, int? bookId)
    {
        using var connection = _connectionFactory.CreateConnection();
        var rows = await connection.QueryAsync<SceneDependency>("dbo.SceneDependency_ListByProject", new { ProjectID = projectId, BookID = bookId }, commandType: CommandType.StoredProcedure);
        return rows.ToList();
    }

    /// <summary>
    /// Takes the same project and optional book filter as ListByProjectAsync, with the same null
    /// handling for bookId.
    /// </summary>
    public async Task<IReadOnlyList<SceneDependencyCount>> GetCountsAsync(int projectId, int? bookId)
    {
        using var connection = _connectionFactory.CreateConnection();
        var rows = await connection.QueryAsync<SceneDependencyCount>("dbo.SceneDependency_Counts", new { ProjectID = projectId, BookID = bookId }, commandType: CommandType.StoredProcedure);
        return rows.ToList();
    }

    /// <summary>
    /// All seven fields, including the ID and the hard-dependency flag, go out as named parameters.
    /// Any rule about the source and target scenes must come from the procedure, because this
    /// method only forwards the values. The integer in the single returned row is passed back, and
    /// QuerySingleAsync throws if there is no row.
    /// </summary>
    public async Task<int> SaveAsync(SceneDependency dependency)
    {
        using var connection = _connectionFactory.CreateConnection();
        return await connection.QuerySingleAsync<int>("dbo.SceneDependency_Save", new
        {
            SceneDependencyID = dependency.SceneDependencyID,
            ProjectID = dependency.ProjectID,
            SourceSceneID = dependency.SourceSceneID,
            TargetSceneID = dependency.TargetSceneID,
            SceneDependencyTypeID = dependency.SceneDependencyTypeID,
            Description = dependency.Description,
            IsHardDependency = dependency.IsHardDependency
        }, commandType: CommandType.StoredProcedure);
    }

    /// <summary>
    /// The affected-row count that ExecuteAsync returns is discarded, so this method reports
    /// nothing about whether a row changed.
    /// </summary>
    public async Task ArchiveAsync(int sceneDependencyId)
    {
        using var connection = _connectionFactory.CreateConnection();
        await connection.ExecuteAsync("dbo.SceneDependency_Archive", new { SceneDependencyID = sceneDependencyId }, commandType: CommandType.StoredProcedure);
    }
}
