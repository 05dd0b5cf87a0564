/*
 * Reads and saves projects and lists genre metric presets through stored procedures. All saving
 * runs through the two-argument SaveAsync, and the one-argument overload forwards to it with no
 * preset key. Every method creates and disposes its own connection.
 */
using System.Data;
using Dapper;
using PlotLine.Data;
using PlotLine.Models;

namespace PlotLine.Data;

public sealed class ProjectRepository : IProjectRepository
{
    private readonly ISqlConnectionFactory _connectionFactory;

    public ProjectRepository(ISqlConnectionFactory connectionFactory)
    {
        _connectionFactory = connectionFactory;
    }

    public async Task<IReadOnlyList<Project>> ListAsync()
    {
        using var connection = _connectionFactory.CreateConnection();
        var rows = await connection.QueryAsync<Project>("dbo.Project_List", commandType: CommandType.StoredProcedure);
        return rows.ToList();
    }

    public async Task<Project?> GetAsync(int projectId)
    {
        using var connection = _connectionFactory.CreateConnection();
        // Returns null when no project row comes back, and Dapper throws if the procedure yields
        // more than one.
        return await connection.QuerySingleOrDefaultAsync<Project>("dbo.Project_Get", new { ProjectID = projectId }, commandType: CommandType.StoredProcedure);
    }

    public async Task<IReadOnlyList<GenreMetricPreset>> ListGenreMetricPresetsAsync()
    {
        using var connection = _connectionFactory.CreateConnection();
        var rows = await connection.QueryAsync<GenreMetricPreset>("dbo.GenreMetricPreset_List", commandType: CommandType.StoredProcedure);
        return rows.ToList();
    }

    /// <summary>
    /// Forwarding null means Project_Save receives a null GenreMetricPresetKey, exactly as if a
    /// caller had passed null to the other overload.
    /// </summary>
    public Task<int> SaveAsync(Project project) => SaveAsync(project, null);

    /// <summary>
    /// Only ID, name and description are taken from the project, and the preset key travels as a
    /// separate parameter. The returned integer comes from the one row Project_Save must return, or
    /// QuerySingleAsync throws.
    /// </summary>
    public async Task<int> SaveAsync(Project project, string? genreMetricPresetKey)
    {
        using var connection = _connectionFactory.CreateConnection();
        return await connection.QuerySingleAsync<int>("dbo.Project_Save", new
        {
            ProjectID = project.ProjectID,
            ProjectName = project.ProjectName,
            Description = project.Description,
            GenreMetricPresetKey = genreMetricPresetKey
        }, commandType: CommandType.StoredProcedure);
    }

    public async Task ArchiveAsync(int projectId)
    {
        using var connection = _connectionFactory.CreateConnection();
        await connection.ExecuteAsync("dbo.Project_Archive", new { ProjectID = projectId }, commandType: CommandType.StoredProcedure);
    }
}
