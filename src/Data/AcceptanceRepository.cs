/*
 * Fetches phase 1 acceptance checklist rows through one stored procedure, using a connection made
 * for the call and disposed after it.
 */
using System.Data;
using Dapper;
using PlotLine.Data;
using PlotLine.Models;

namespace PlotLine.Data;

public sealed class AcceptanceRepository : IAcceptanceRepository
{
    private readonly ISqlConnectionFactory _connectionFactory;

    public AcceptanceRepository(ISqlConnectionFactory connectionFactory)
    {
        _connectionFactory = connectionFactory;
    }

    /// <summary>
    /// A null projectId goes out as a database null, and the rows are copied into a list before the
    /// connection is disposed.
    /// </summary>
    public async Task<IReadOnlyList<Phase1AcceptanceChecklistItem>> GetPhase1ChecklistAsync(int? projectId)
    {
        using var connection = _connectionFactory.CreateConnection();
        var rows = await connection.QueryAsync<Phase1AcceptanceChecklistItem>("dbo.Acceptance_Phase1Checklist", new { ProjectID = projectId }, commandType: CommandType.StoredProcedure);
        return rows.ToList();
    }
}
