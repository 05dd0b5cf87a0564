/*
 * Runs continuity checks and manages the warnings they record, each method making one Dapper
 * stored procedure call on a connection it creates and disposes itself. The three Validate methods
 * differ only in the scope they pass, project, book or scene, and each returns one summary row.
 * ListAsync, ListBySceneAsync and GetSceneCountsAsync read warnings back, and Dismiss,
 * MarkIntentional and Restore act on one warning by its ID. FinaliseSceneDependencyWarningsAsync
 * takes the same project and optional book scope as the counts query.
 */
using System.Collections.Generic;
using System.Data;
using PlotLine.Models;
using System.Linq;
using System.Threading.Tasks;
using Dapper;

namespace PlotLine.Data;

public sealed class WarningRepository : IWarningRepository
{
    private readonly ISqlConnectionFactory _connectionFactory;

    public WarningRepository(ISqlConnectionFactory connectionFactory)
        => _connectionFactory = connectionFactory;

    public async Task<WarningLookupData> GetLookupsAsync()
    {
        using var connection = _connectionFactory.CreateConnection();
        using var result = await connection.QueryMultipleAsync(
            "dbo.WarningLookup_All",
            commandType: CommandType.StoredProcedure);

        // The first result set must hold warning types and the second severities, since the
        // initializer reads them in that order.
        return new WarningLookupData
        {
            WarningTypes = (await result.ReadAsync<WarningType>()).ToList(),
            Severities = (await result.ReadAsync<WarningSeverity>()).ToList()
        };
    }

    public async Task<ContinuityValidationSummary> ValidateProjectAsync(int projectId)
    {
        using var connection = _connectionFactory.CreateConnection();
        // RunReason is fixed to "User" in all three validation calls, so every run started here
        // passes that reason; QuerySingleAsync throws unless the procedure returns exactly one
        // summary row.
        return await connection.QuerySingleAsync<ContinuityValidationSummary>(
            "dbo.ContinuityValidation_ValidateProject",
            new
            {
                ProjectID = projectId,
                RunReason = "User"
            },
            commandType: CommandType.StoredProcedure);
    }

    public async Task<ContinuityValidationSummary> ValidateBookAsync(int bookId)
    {
        using var connection = _connectionFactory.CreateConnection();
        return await connection.QuerySingleAsync<ContinuityValidationSummary>(
            "dbo.ContinuityValidation_ValidateBook",
            new
            {
                BookID = bookId,
                RunReason = "User"
            },
            commandType: CommandType.StoredProcedure);
    }

    public async Task<ContinuityValidationSummary> ValidateSceneAsync(int sceneId)
    {
        using var connection = _connectionFactory.CreateConnection();
        return await connection.QuerySingleAsync<ContinuityValidationSummary>(
            "dbo.ContinuityValidation_ValidateScene",
            new
            {
                SceneID = sceneId,
                RunReason = "User"
            },
            commandType: CommandType.StoredProcedure);
    }

    /// <summary>
    /// Nullable filter IDs are passed through as they are, so a null reaches the procedure as a
    /// database null; the two include flags are always sent.
    /// </summary>
    public async Task<IReadOnlyList<ContinuityWarning>> ListAsync(
        int projectId,
        int? bookId,
        int? sceneId,
        int? warningTypeId,
        int? warningSeverityId,
        string? entityType,
        bool includeDismissed,
        bool includeIntentional)
    {
        using var connection = _connectionFactory.CreateConnection();
        // EntityType is normalised first: null, empty and whitespace-only text such as "  " all
        // become null, so blank input reaches the procedure exactly like no value.
        var rows = await connection.QueryAsync<ContinuityWarning>(
            "dbo.ContinuityWarning_List",
            new
            {
                ProjectID = projectId,
                BookID = bookId,
                SceneID = sceneId,
                WarningTypeID = warningTypeId,
                WarningSeverityID = warningSeverityId,
                EntityType = string.IsNullOrWhiteSpace(entityType) ? null : entityType,
                IncludeDismissed = includeDismissed,
                IncludeIntentional = includeIntentional
            },
            commandType: CommandType.StoredProcedure);
        return rows.ToList();
    }

    public async Task<IReadOnlyList<ContinuityWarning>> ListBySceneAsync(int sceneId)
    {
        using var connection = _connectionFactory.CreateConnection();
        var rows = await connection.QueryAsync<ContinuityWarning>(
            "dbo.ContinuityWarning_ListByScene",
            new { SceneID = sceneId },
            commandType: CommandType.StoredProcedure);
        return rows.ToList();
    }

    public async Task<IReadOnlyList<SceneWarningCount>> GetSceneCountsAsync(int projectId, int? bookId)
    {
        using var connection = _connectionFactory.CreateConnection();
        // A null bookId is sent as a database null with the project ID; each row the procedure
        // returns maps to one SceneWarningCount.
        var rows = await connection.QueryAsync<SceneWarningCount>(
            "dbo.ContinuityWarning_SceneCounts",
            new { ProjectID = projectId, BookID = bookId },
            commandType: CommandType.StoredProcedure);
        return rows.ToList();
    }

    /// <summary>
    /// Dismiss, MarkIntentional and Restore each send only the warning ID and discard the
    /// affected-row count, so an unknown ID is not reported by this code.
    /// </summary>
    public async Task DismissAsync(int continuityWarningId)
    {
        using var connection = _connectionFactory.CreateConnection();
        await connection.ExecuteAsync(
            "dbo.ContinuityWarning_Dismiss",
            new { ContinuityWarningID = continuityWarningId },
            commandType: CommandType.StoredProcedure);
    }

    public async Task MarkIntentionalAsync(int continuityWarningId)
    {
        using var connection = _connectionFactory.CreateConnection();
        await connection.ExecuteAsync(
            "dbo.ContinuityWarning_MarkIntentional",
            new { ContinuityWarningID = continuityWarningId },
            commandType: CommandType.StoredProcedure);
    }

    public async Task RestoreAsync(int continuityWarningId)
    {
        using var connection = _connectionFactory.CreateConnection();
        await connection.ExecuteAsync(
            "dbo.ContinuityWarning_Restore",
            new { ContinuityWarningID = continuityWarningId },
            commandType: CommandType.StoredProcedure);
    }

    public async Task FinaliseSceneDependencyWarningsAsync(int projectId, int? bookId)
    {
        using var connection = _connectionFactory.CreateConnection();
        // Returns no result and discards the affected-row count; a null bookId is sent as a
        // database null.
        await connection.ExecuteAsync(
            "dbo.SceneDependency_FinaliseWarnings",
            new
            {
                ProjectID = projectId,
                BookID = bookId
            },
            commandType: CommandType.StoredProcedure);
    }
}
