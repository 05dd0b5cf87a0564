/*
 * Manages per-project scene metric definitions through stored procedures called with Dapper, using
 * a new connection in each method. Every call aimed at a single metric sends both the metric id
 * and the project id, so the procedure receives the project scope alongside the row id. The
 * bool-returning methods report the first column of the single row the procedure returns, and
 * throw if it returns no row or several.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Dapper;
using PlotLine.Models;

namespace PlotLine.Data
{
    public sealed class SceneMetricTypeRepository : ISceneMetricTypeRepository
    {
        private readonly ISqlConnectionFactory _connectionFactory;

        public SceneMetricTypeRepository(ISqlConnectionFactory connectionFactory)
        {
            _connectionFactory = connectionFactory;
        }

        public async Task<IReadOnlyList<SceneMetricType>> ListForManagementAsync(int projectId)
        {
            using var connection = _connectionFactory.CreateConnection();

            // No rows gives an empty list rather than null.
            var rows = await connection.QueryAsync<SceneMetricType>(
                "dbo.SceneMetricType_ListForProjectManagement",
                new { ProjectID = projectId },
                commandType: CommandType.StoredProcedure);

            return rows.ToList();
        }

        public async Task<SceneMetricType?> GetAsync(int metricTypeId, int projectId)
        {
            using var connection = _connectionFactory.CreateConnection();

            // Null comes back when no row matches the id and project pair; more than one row
            // throws.
            return await connection.QuerySingleOrDefaultAsync<SceneMetricType>(
                "dbo.SceneMetricType_GetForProject",
                new
                {
                    MetricTypeID = metricTypeId,
                    ProjectID = projectId
                },
                commandType: CommandType.StoredProcedure);
        }

        public async Task<int> SaveAsync(SceneMetricType metric)
        {
            using var connection = _connectionFactory.CreateConnection();

            // MinValue, MaxValue and DefaultValue are not compared with each other here, so a
            // default outside the min to max range reaches the procedure unchanged. Exactly one
            // result row is required, and its int is returned.
            return await connection.QuerySingleAsync<int>(
                "dbo.SceneMetricType_SaveForProject",
                new
                {
                    metric.MetricTypeID,
                    metric.ProjectID,
                    metric.MetricName,
                    metric.Description,
                    metric.MinValue,
                    metric.MaxValue,
                    metric.DefaultValue,
                    metric.SortOrder,
                    metric.IsActive
                },
                commandType: CommandType.StoredProcedure);
        }

        public async Task<bool> SetActiveAsync(
            int metricTypeId,
            int projectId,
            bool isActive)
        {
            using var connection = _connectionFactory.CreateConnection();

            // The bool comes from the procedure's single result row; an empty result throws
            // instead of yielding false.
            return await connection.QuerySingleAsync<bool>(
                "dbo.SceneMetricType_SetActiveForProject",
                new
                {
                    MetricTypeID = metricTypeId,
                    ProjectID = projectId,
                    IsActive = isActive
                },
                commandType: CommandType.StoredProcedure);
        }

        public async Task<bool> MoveAsync(
            int metricTypeId,
            int projectId,
            string direction)
        {
            using var connection = _connectionFactory.CreateConnection();

            // direction is forwarded exactly as given with no check here, so the accepted values
            // are whatever the procedure recognises.
            return await connection.QuerySingleAsync<bool>(
                "dbo.SceneMetricType_MoveForProject",
                new
                {
                    MetricTypeID = metricTypeId,
                    ProjectID = projectId,
                    Direction = direction
                },
                commandType: CommandType.StoredProcedure);
        }

        public async Task AddMissingDefaultsAsync(int projectId)
        {
            using var connection = _connectionFactory.CreateConnection();

            // Returns nothing; the affected-row count from ExecuteAsync is discarded.
            await connection.ExecuteAsync(
                "dbo.SceneMetricType_AddMissingDefaultsForProject",
                new { ProjectID = projectId },
                commandType: CommandType.StoredProcedure);
        }

        public async Task<bool> RemoveUnusedAsync(
            int metricTypeId,
            int projectId)
        {
            using var connection = _connectionFactory.CreateConnection();

            // Same single-row rule as SetActiveAsync: the procedure must return exactly one row,
            // and its first column becomes the bool.
            return await connection.QuerySingleAsync<bool>(
                "dbo.SceneMetricType_RemoveUnusedForProject",
                new
                {
                    MetricTypeID = metricTypeId,
                    ProjectID = projectId
                },
                commandType: CommandType.StoredProcedure);
        }

        public async Task<bool> HasProjectMetricsAsync(int projectId)
        {
            using var connection = _connectionFactory.CreateConnection();

            // Throws if the procedure returns no row instead of a false value.
            return await connection.QuerySingleAsync<bool>(
                "dbo.SceneMetricType_ProjectHasMetrics",
                new { ProjectID = projectId },
                commandType: CommandType.StoredProcedure);
        }
    }
}
