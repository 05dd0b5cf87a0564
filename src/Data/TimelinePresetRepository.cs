/*
 * Lists, loads, saves and archives saved timeline view presets through stored procedures and
 * Dapper, opening and disposing a connection inside each method. FilterJson and VisibilityJson are
 * passed as plain strings, and this class neither parses nor validates them.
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
    public sealed class TimelinePresetRepository : ITimelinePresetRepository
    {
        private readonly ISqlConnectionFactory _connectionFactory;

        public TimelinePresetRepository(ISqlConnectionFactory connectionFactory)
        {
            _connectionFactory = connectionFactory;
        }

        public async Task<IReadOnlyList<TimelineViewPreset>> ListAsync(
            int projectId,
            int? bookId)
        {
            using var connection = _connectionFactory.CreateConnection();

            // bookId may be null, and Dapper then sends a database null; how a null book narrows
            // the list is decided by the procedure.
            var rows = await connection.QueryAsync<TimelineViewPreset>(
                "dbo.TimelineViewPreset_List",
                new
                {
                    ProjectID = projectId,
                    BookID = bookId
                },
                commandType: CommandType.StoredProcedure);

            return rows.ToList();
        }

        public async Task<TimelineViewPreset?> GetAsync(int timelineViewPresetId)
        {
            using var connection = _connectionFactory.CreateConnection();

            // Null when no row matches; more than one row throws.
            return await connection.QuerySingleOrDefaultAsync<TimelineViewPreset>(
                "dbo.TimelineViewPreset_Get",
                new { TimelineViewPresetID = timelineViewPresetId },
                commandType: CommandType.StoredProcedure);
        }

        public async Task<int> SaveAsync(TimelineViewPreset preset)
        {
            using var connection = _connectionFactory.CreateConnection();

            // Exactly one result row is required, and its int is returned. FocusType and FocusID
            // are forwarded as they stand, with no check that they agree with each other.
            return await connection.QuerySingleAsync<int>(
                "dbo.TimelineViewPreset_Save",
                new
                {
                    preset.TimelineViewPresetID,
                    preset.ProjectID,
                    preset.BookID,
                    preset.PresetName,
                    preset.FilterJson,
                    preset.VisibilityJson,
                    preset.FocusType,
                    preset.FocusID
                },
                commandType: CommandType.StoredProcedure);
        }

        public async Task ArchiveAsync(int timelineViewPresetId)
        {
            using var connection = _connectionFactory.CreateConnection();

            // The affected-row count is discarded, so archiving an id that matches nothing
            // completes silently here.
            await connection.ExecuteAsync(
                "dbo.TimelineViewPreset_Archive",
                new { TimelineViewPresetID = timelineViewPresetId },
                commandType: CommandType.StoredProcedure);
        }
    }
}
