/*
 * Wraps the archive stored procedures: listing archived items and the project filter list,
 * archiving or restoring an entity named by a type string and ID, and permanent deletion. Each
 * method opens its own connection from the injected factory and disposes it when the method
 * returns, so no connection state is shared between calls.
 */
using System.Data;
using Dapper;
using PlotLine.Data;
using PlotLine.Models;

namespace PlotLine.Data;

public sealed class ArchiveRepository : IArchiveRepository
{
    private readonly ISqlConnectionFactory _connectionFactory;

    public ArchiveRepository(ISqlConnectionFactory connectionFactory)
    {
        _connectionFactory = connectionFactory;
    }

    /// <summary>
    /// Both filters are nullable and passed through as they are, so any meaning of a null filter is
    /// set by the procedure.
    /// </summary>
    public async Task<IReadOnlyList<ArchivedItem>> ListAsync(int? projectId, string? entityType)
    {
        using var connection = _connectionFactory.CreateConnection();
        var rows = await connection.QueryAsync<ArchivedItem>("dbo.Archive_List", new { ProjectID = projectId, EntityType = entityType }, commandType: CommandType.StoredProcedure);
        return rows.ToList();
    }

    public async Task<IReadOnlyList<Project>> ListProjectFiltersAsync()
    {
        using var connection = _connectionFactory.CreateConnection();
        var rows = await connection.QueryAsync<Project>("dbo.Archive_ProjectFilterList", commandType: CommandType.StoredProcedure);
        return rows.ToList();
    }

    public async Task ArchiveAsync(string entityType, int entityId, string? reason)
    {
        using var connection = _connectionFactory.CreateConnection();
        await connection.ExecuteAsync("dbo.Archive_Entity", new { EntityType = entityType, EntityID = entityId, Reason = reason }, commandType: CommandType.StoredProcedure);
    }

    public async Task RestoreAsync(string entityType, int entityId)
    {
        using var connection = _connectionFactory.CreateConnection();
        await connection.ExecuteAsync("dbo.Archive_Restore", new { EntityType = entityType, EntityID = entityId }, commandType: CommandType.StoredProcedure);
    }

    /// <summary>
    /// QuerySingleAsync expects exactly one result row, and Dapper throws if the procedure returns
    /// none or several. The confirmation text is only forwarded and is not checked in this method.
    /// </summary>
    public async Task<ArchiveDeleteResult> DeleteForeverAsync(string entityType, int entityId, string? confirmationText)
    {
        using var connection = _connectionFactory.CreateConnection();
        return await connection.QuerySingleAsync<ArchiveDeleteResult>("dbo.Archive_DeleteForever", new { EntityType = entityType, EntityID = entityId, ConfirmationText = confirmationText }, commandType: CommandType.StoredProcedure);
    }
}
