/*
 * Reads and writes per-project timeline display settings and the metric types tied to them. Each
 * method calls one stored procedure on its own short-lived connection. SaveAsync sends the display
 * flags and the chosen metric ids in a single call, so both are written by one procedure
 * invocation.
 */
using Dapper;
using System.Data;
using PlotLine.Models;

namespace PlotLine.Data;

/// <summary>
/// Timeline settings repository.
/// </summary>
public sealed class TimelineSettingsRepository : ITimelineSettingsRepository
{
    private readonly ISqlConnectionFactory _connectionFactory;

    public TimelineSettingsRepository(ISqlConnectionFactory connectionFactory) => _connectionFactory = connectionFactory;

    public async Task<ProjectTimelineSettings?> GetAsync(int projectId)
    {
        using var connection = _connectionFactory.CreateConnection();
        // Null when the project has no settings row, and Dapper throws if more than one comes
        // back.
        return await connection.QuerySingleOrDefaultAsync<ProjectTimelineSettings>(
            "dbo.ProjectTimelineSettings_Get",
            new { ProjectID = projectId },
            commandType: CommandType.StoredProcedure);
    }

    public async Task<IReadOnlyList<SceneMetricType>> ListMetricTypesAsync(int projectId)
    {
        using var connection = _connectionFactory.CreateConnection();
        var rows = await connection.QueryAsync<SceneMetricType>(
            "dbo.ProjectTimelineSettings_MetricTypes",
            new { ProjectID = projectId },
            commandType: CommandType.StoredProcedure);
        // Returns a list even when the project has no metric types, in which case it is empty.
        return rows.ToList();
    }

    public async Task<IReadOnlyList<ProjectTimelineMetricSetting>> ListMetricSettingsAsync(int projectId)
    {
        using var connection = _connectionFactory.CreateConnection();
        var rows = await connection.QueryAsync<ProjectTimelineMetricSetting>(
            "dbo.ProjectTimelineMetricSettings_List",
            new { ProjectID = projectId },
            commandType: CommandType.StoredProcedure);
        return rows.ToList();
    }

    public async Task SaveAsync(ProjectTimelineSettings settings, IEnumerable<int> metricTypeIds)
    {
        using var connection = _connectionFactory.CreateConnection();
        // Cleans the metric ids the same way as the timeline query, dropping non-positive ids and
        // repeats and joining the rest with commas, so [2, 2, 9] is sent as "2,9".
        await connection.ExecuteAsync("dbo.ProjectTimelineSettings_Save", new
        {
            settings.ProjectID,
            settings.ShowSceneCards,
            settings.ShowMetricShape,
            settings.ShowPlotLines,
            settings.ShowStoryAssets,
            settings.ShowCharacterAppearances,
            settings.ShowWarnings,
            SelectedMetricTypeIDs = string.Join(',', metricTypeIds.Where(id => id > 0).Distinct())
        }, commandType: CommandType.StoredProcedure);
    }
}
