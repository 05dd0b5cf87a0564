/*
 * Fetches everything a project timeline view needs in one stored-procedure call and assembles the
 * returned result sets into a TimelineData. The nullable book filter is passed as-is, and the
 * metric and plot-line flags are sent with a cleaned list of metric type ids. The data is returned
 * as read, with no cross-linking of scenes, chapters or metric points in C#.
 */
using Dapper;
using System.Data;
using PlotLine.Models;

namespace PlotLine.Data;

/// <summary>
/// Timeline repository.
/// </summary>
public sealed class TimelineRepository : ITimelineRepository
{
    private readonly ISqlConnectionFactory _connectionFactory;

    public TimelineRepository(ISqlConnectionFactory connectionFactory) => _connectionFactory = connectionFactory;

    public async Task<TimelineData> GetByProjectAsync(
        int projectId,
        int? bookId,
        bool includeMetrics,
        IEnumerable<int> metricTypeIds,
        bool includePlotLines)
    {
        using var connection = _connectionFactory.CreateConnection();
        // Keeps only positive ids, once each, in first-seen order, so [4, -1, 4, 7] becomes "4,7".
        var selectedMetricIds = string.Join(',', metricTypeIds.Where(id => id > 0).Distinct());
        using var result = await connection.QueryMultipleAsync("dbo.Timeline_GetByProject", new
        {
            ProjectID = projectId,
            BookID = bookId,
            IncludeMetrics = includeMetrics,
            SelectedMetricTypeIDs = selectedMetricIds,
            IncludePlotLines = includePlotLines
        }, commandType: CommandType.StoredProcedure);

        // All nine sets are read unconditionally and in this order, so the procedure must return
        // each of them, even when empty, whatever the flags. The project is null when its set has
        // no row.
        var project = await result.ReadSingleOrDefaultAsync<Project>();
        var books = (await result.ReadAsync<Book>()).ToList();
        var chapters = (await result.ReadAsync<Chapter>()).ToList();
        var scenes = (await result.ReadAsync<Scene>()).ToList();
        var purposeLabels = (await result.ReadAsync<ScenePurposeLabel>()).ToList();
        var metricTypes = (await result.ReadAsync<SceneMetricType>()).ToList();
        var metricPoints = (await result.ReadAsync<TimelineMetricPoint>()).ToList();
        var plotLines = (await result.ReadAsync<PlotLineItem>()).ToList();
        var threadEvents = (await result.ReadAsync<ThreadEvent>()).ToList();

        return new TimelineData
        {
            Project = project,
            Books = books,
            Chapters = chapters,
            Scenes = scenes,
            PurposeLabels = purposeLabels,
            MetricTypes = metricTypes,
            MetricPoints = metricPoints,
            PlotLines = plotLines,
            ThreadEvents = threadEvents
        };
    }
}
