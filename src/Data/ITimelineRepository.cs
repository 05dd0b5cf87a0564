/*
 * Declares one async query that builds a project's timeline data, with an optional book.
 */
using PlotLine.Models;

namespace PlotLine.Data;

public interface ITimelineRepository
{
    Task<TimelineData> GetByProjectAsync(int projectId, int? bookId, bool includeMetrics, IEnumerable<int> metricTypeIds, bool includePlotLines);
}
