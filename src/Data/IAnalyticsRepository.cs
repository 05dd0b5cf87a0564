/*
 * Declares one asynchronous story health query for a project, narrowed by an optional book and
 * optional chapter and scene number ranges.
 */
using System.Threading.Tasks;
using PlotLine.Models;

namespace PlotLine.Data;

public interface IAnalyticsRepository
{
    Task<AnalyticsData> GetStoryHealthAsync(int projectId, int? bookId, decimal? startChapterNumber, decimal? endChapterNumber, decimal? startSceneNumber, decimal? endSceneNumber);
}
