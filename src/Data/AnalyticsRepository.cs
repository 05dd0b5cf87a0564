/*
 * Runs one stored procedure that builds the story-health report for a project, optionally narrowed
 * to a book and to chapter and scene number ranges. It splits the procedure's fifteen result sets
 * into the lists of one AnalyticsData object. The connection and the multi-result reader live only
 * for this call.
 */
using PlotLine.Models;
using Dapper;
using System.Data;
namespace PlotLine.Data;
public sealed class AnalyticsRepository(ISqlConnectionFactory connectionFactory) : IAnalyticsRepository
{
	public async Task<AnalyticsData> GetStoryHealthAsync(int projectId,int?bookId,decimal?startChapterNumber,decimal?endChapterNumber,decimal?startSceneNumber,decimal?endSceneNumber)
	{
		using var connection=connectionFactory.CreateConnection();
		// Null bounds are sent to the procedure as SQL NULL, and the procedure decides what an
		// open range means.
		using var result=await connection.QueryMultipleAsync("dbo.Analytics_StoryHealth",new
		{
			ProjectID=projectId,
			BookID=bookId,
			StartChapterNumber=startChapterNumber,
			EndChapterNumber=endChapterNumber,
			StartSceneNumber=startSceneNumber,
			EndSceneNumber=endSceneNumber
		},commandType:CommandType.StoredProcedure);
		// Initializer assignments run top to bottom, so each ReadAsync takes the next result set
		// in turn; this order must match the procedure's output order, or the sets land in the
		// wrong lists.
		return new()
		{
			MetricPoints=(await result.ReadAsync<AnalyticsMetricPoint>()).ToList(),
			RevisionSummary=(await result.ReadAsync<AnalyticsRevisionSummary>()).ToList(),
			RevisionAttentionScenes=(await result.ReadAsync<AnalyticsRevisionScene>()).ToList(),
			PurposeSummary=(await result.ReadAsync<AnalyticsPurposeSummary>()).ToList(),
			SceneGaps=(await result.ReadAsync<AnalyticsSceneGap>()).ToList(),
			ThreadHealth=(await result.ReadAsync<AnalyticsThreadHealth>()).ToList(),
			AssetHealth=(await result.ReadAsync<AnalyticsAssetHealth>()).ToList(),
			WarningSeverityCounts=(await result.ReadAsync<AnalyticsWarningSeverityCount>()).ToList(),
			WarningTypeCounts=(await result.ReadAsync<AnalyticsWarningTypeCount>()).ToList(),
			WarningHotspots=(await result.ReadAsync<AnalyticsWarningHotspot>()).ToList(),
			PovSummary=(await result.ReadAsync<AnalyticsPovSummary>()).ToList(),
			MultiPovChapters=(await result.ReadAsync<AnalyticsMultiPovChapter>()).ToList(),
			CharacterAppearances=(await result.ReadAsync<AnalyticsCharacterAppearance>()).ToList(),
			BusyScenes=(await result.ReadAsync<AnalyticsBusyScene>()).ToList(),
			LocationUsage=(await result.ReadAsync<AnalyticsLocationUsage>()).ToList()
		};
	}
}
