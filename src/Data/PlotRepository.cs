/*
 * Reads and writes plot lines, plot threads, thread events, scene options and lookup lists by
 * calling stored procedures through Dapper. Every method asks the injected connection factory for
 * a new connection, runs exactly one procedure and disposes the connection before returning, so
 * calls share no connection or transaction. Parameters are built from anonymous objects whose
 * property names become the procedure's parameter names. List results are copied into List
 * instances so callers receive an IReadOnlyList.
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
    public sealed class PlotRepository : IPlotRepository
    {
        /// <summary>
        /// The only source of connections; since each method creates and disposes its own, the
        /// repository keeps no open connection between calls.
        /// </summary>
        private readonly ISqlConnectionFactory _connectionFactory;

        public PlotRepository(ISqlConnectionFactory connectionFactory)
        {
            _connectionFactory = connectionFactory;
        }

        public async Task<PlotLookupData> GetLookupsAsync()
        {
            // The grid reader is declared after the connection, so it is disposed first; all four
            // reads complete inside the object initializer before either object is disposed.
            using var connection = _connectionFactory.CreateConnection();

            using var result = await connection.QueryMultipleAsync(
                "dbo.PlotLookup_All",
                commandType: CommandType.StoredProcedure);

            // The result sets are consumed strictly in sequence, so the four ReadAsync calls must
            // stay in the order the procedure returns them: plot line types, thread types, thread
            // statuses, then event types. Reordering the reads would feed each set into the wrong
            // model, and any result set added to the procedure needs a matching read in the same
            // position.
            return new PlotLookupData
            {
                PlotLineTypes =
                    (await result.ReadAsync<PlotLineType>()).ToList(),

                ThreadTypes =
                    (await result.ReadAsync<ThreadType>()).ToList(),

                ThreadStatuses =
                    (await result.ReadAsync<ThreadStatus>()).ToList(),

                ThreadEventTypes =
                    (await result.ReadAsync<ThreadEventType>()).ToList()
            };
        }

        public async Task<IReadOnlyList<PlotLineItem>> ListPlotLinesAsync(int projectId)
        {
            using var connection = _connectionFactory.CreateConnection();

            // When the procedure returns no rows, the caller gets an empty list, not null.
            var rows = await connection.QueryAsync<PlotLineItem>(
                "dbo.PlotLine_ListByProject",
                new { ProjectID = projectId },
                commandType: CommandType.StoredProcedure);

            return rows.ToList();
        }

        public async Task<PlotLineItem?> GetPlotLineAsync(int plotLineId)
        {
            using var connection = _connectionFactory.CreateConnection();

            // Yields null when the procedure returns no row, but Dapper throws if it returns more
            // than one, so at most one row may come back per id.
            return await connection.QuerySingleOrDefaultAsync<PlotLineItem>(
                "dbo.PlotLine_Get",
                new { PlotLineID = plotLineId },
                commandType: CommandType.StoredProcedure);
        }

        public async Task<int> SavePlotLineAsync(PlotLineItem plotLine)
        {
            using var connection = _connectionFactory.CreateConnection();

            // Each property of the anonymous object becomes a parameter of the same name, so
            // renaming a model property also renames the parameter sent to the procedure; null
            // property values are sent as database nulls. QuerySingleAsync throws unless exactly
            // one row comes back, and the int in that row's first column is returned as it stands.
            return await connection.QuerySingleAsync<int>(
                "dbo.PlotLine_Save",
                new
                {
                    plotLine.PlotLineID,
                    plotLine.ProjectID,
                    plotLine.BookID,
                    plotLine.PlotLineName,
                    plotLine.PlotLineTypeID,
                    plotLine.Description,
                    plotLine.ParentPlotLineID,
                    plotLine.SortOrder,
                    plotLine.Colour,
                    plotLine.IsMainPlot,
                    plotLine.IsVisibleOnTimeline
                },
                commandType: CommandType.StoredProcedure);
        }

        public async Task ArchivePlotLineAsync(int plotLineId)
        {
            using var connection = _connectionFactory.CreateConnection();

            // The affected-row count from ExecuteAsync is discarded, so nothing in this method
            // reports whether any row was archived.
            await connection.ExecuteAsync(
                "dbo.PlotLine_Archive",
                new { PlotLineID = plotLineId },
                commandType: CommandType.StoredProcedure);
        }

        public async Task<IReadOnlyList<PlotThread>> ListPlotThreadsByProjectAsync(
            int projectId)
        {
            using var connection = _connectionFactory.CreateConnection();

            // Filtered by project inside the procedure; no rows gives an empty list.
            var rows = await connection.QueryAsync<PlotThread>(
                "dbo.PlotThread_ListByProject",
                new { ProjectID = projectId },
                commandType: CommandType.StoredProcedure);

            return rows.ToList();
        }

        public async Task<IReadOnlyList<PlotThread>> ListPlotThreadsByPlotLineAsync(
            int plotLineId)
        {
            using var connection = _connectionFactory.CreateConnection();

            // Same pattern as the project listing, keyed by plot line instead; no rows gives an
            // empty list.
            var rows = await connection.QueryAsync<PlotThread>(
                "dbo.PlotThread_ListByPlotLine",
                new { PlotLineID = plotLineId },
                commandType: CommandType.StoredProcedure);

            return rows.ToList();
        }

        public async Task<PlotThread?> GetPlotThreadAsync(int plotThreadId)
        {
            using var connection = _connectionFactory.CreateConnection();

            // Null when no row matches; Dapper throws if the procedure returns several rows.
            return await connection.QuerySingleOrDefaultAsync<PlotThread>(
                "dbo.PlotThread_Get",
                new { PlotThreadID = plotThreadId },
                commandType: CommandType.StoredProcedure);
        }

        public async Task<int> SavePlotThreadAsync(PlotThread plotThread)
        {
            using var connection = _connectionFactory.CreateConnection();

            // Follows the same naming rule and single-row requirement as SavePlotLineAsync. The
            // three scene ids are forwarded unchecked, so whether they must refer to existing
            // scenes is decided outside this class.
            return await connection.QuerySingleAsync<int>(
                "dbo.PlotThread_Save",
                new
                {
                    plotThread.PlotThreadID,
                    plotThread.PlotLineID,
                    plotThread.ThreadTitle,
                    plotThread.ThreadTypeID,
                    plotThread.ThreadStatusID,
                    plotThread.Importance,
                    plotThread.Summary,
                    plotThread.IntroducedSceneID,
                    plotThread.PlannedResolutionSceneID,
                    plotThread.ActualResolutionSceneID
                },
                commandType: CommandType.StoredProcedure);
        }

        public async Task ArchivePlotThreadAsync(int plotThreadId)
        {
            using var connection = _connectionFactory.CreateConnection();

            // The returned row count is dropped, as in ArchivePlotLineAsync.
            await connection.ExecuteAsync(
                "dbo.PlotThread_Archive",
                new { PlotThreadID = plotThreadId },
                commandType: CommandType.StoredProcedure);
        }

        public async Task<IReadOnlyList<ThreadEvent>> ListThreadEventsBySceneAsync(
            int sceneId)
        {
            using var connection = _connectionFactory.CreateConnection();

            // Lists events attached to one scene; no rows gives an empty list.
            var rows = await connection.QueryAsync<ThreadEvent>(
                "dbo.ThreadEvent_ListByScene",
                new { SceneID = sceneId },
                commandType: CommandType.StoredProcedure);

            return rows.ToList();
        }

        public async Task<IReadOnlyList<ThreadEvent>> ListThreadEventsByPlotThreadAsync(
            int plotThreadId)
        {
            using var connection = _connectionFactory.CreateConnection();

            // Lists events for one thread; no rows gives an empty list.
            var rows = await connection.QueryAsync<ThreadEvent>(
                "dbo.ThreadEvent_ListByPlotThread",
                new { PlotThreadID = plotThreadId },
                commandType: CommandType.StoredProcedure);

            return rows.ToList();
        }

        public async Task<int> SaveThreadEventAsync(ThreadEvent threadEvent)
        {
            using var connection = _connectionFactory.CreateConnection();

            // Throws unless the procedure returns exactly one row; the int in that row's first
            // column is the method's result.
            return await connection.QuerySingleAsync<int>(
                "dbo.ThreadEvent_Save",
                new
                {
                    threadEvent.ThreadEventID,
                    threadEvent.PlotThreadID,
                    threadEvent.SceneID,
                    threadEvent.EventTypeID,
                    threadEvent.EventTitle,
                    threadEvent.EventDescription
                },
                commandType: CommandType.StoredProcedure);
        }

        public async Task DeleteThreadEventAsync(int threadEventId)
        {
            using var connection = _connectionFactory.CreateConnection();

            // Unlike plot lines and threads, events go through a procedure named for deletion
            // rather than archiving; the affected-row count is discarded.
            await connection.ExecuteAsync(
                "dbo.ThreadEvent_Delete",
                new { ThreadEventID = threadEventId },
                commandType: CommandType.StoredProcedure);
        }

        public async Task<IReadOnlyList<SceneOption>> ListSceneOptionsAsync(
            int projectId)
        {
            using var connection = _connectionFactory.CreateConnection();

            // Rows are mapped onto SceneOption by column name; no rows gives an empty list.
            var rows = await connection.QueryAsync<SceneOption>(
                "dbo.SceneOption_ListByProject",
                new { ProjectID = projectId },
                commandType: CommandType.StoredProcedure);

            return rows.ToList();
        }
    }
}
