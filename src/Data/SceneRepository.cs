using Dapper;
using System.Data;
using PlotLine.Models;

namespace PlotLine.Data;

/// <summary>
/// Scene repository.
/// </summary>
public sealed class SceneRepository : ISceneRepository
{
    private readonly ISqlConnectionFactory _connectionFactory;

    public SceneRepository(ISqlConnectionFactory connectionFactory) => _connectionFactory = connectionFactory;

    public async Task<IReadOnlyList<Scene>> ListByChapterAsync(int chapterId)
    {
        using var connection = _connectionFactory.CreateConnection();
        var rows = await connection.QueryAsync<Scene>("dbo.Scene_ListByChapter", new { ChapterID = chapterId }, commandType: CommandType.StoredProcedure);
        return rows.ToList();
    }

    public async Task<Scene?> GetAsync(int sceneId)
    {
        using var connection = _connectionFactory.CreateConnection();
        // The procedure returns three result sets, which are read strictly in order: the scene
        // row, its purpose type IDs, then its metric values.
        using var result = await connection.QueryMultipleAsync("dbo.Scene_Get", new { SceneID = sceneId }, commandType: CommandType.StoredProcedure);
        var scene = await result.ReadSingleOrDefaultAsync<Scene>();
        // With no scene, the remaining sets are left unread, and disposing the reader discards
        // them.
        if (scene is null)
        {
            return null;
        }

        scene.SelectedPurposeTypeIds = (await result.ReadAsync<int>()).ToList();
        scene.Metrics = (await result.ReadAsync<SceneMetricValue>()).ToList();
        return scene;
    }

    public async Task<int> SaveAsync(Scene scene)
    {
        using var connection = _connectionFactory.CreateConnection();
        // The procedure must return exactly one row holding the scene's ID. Zero or several rows
        // throw.
        return await connection.QuerySingleAsync<int>("dbo.Scene_Save", new
        {
            scene.SceneID,
            scene.ChapterID,
            scene.SceneNumber,
            SceneTitle = scene.SceneTitle,
            scene.Summary,
            scene.TimeModeID,
            scene.StartDateTime,
            scene.EndDateTime,
            scene.DurationAmount,
            scene.DurationUnitID,
            scene.RelativeTimeText,
            scene.TimeConfidenceID,
            scene.ScenePurposeNotes,
            scene.SceneOutcomeNotes,
            scene.RevisionStatusID,
            scene.PrimaryLocationID
        }, commandType: CommandType.StoredProcedure);
    }

    public async Task SavePurposesAsync(int sceneId, IEnumerable<int> purposeIds)
    {
        using var connection = _connectionFactory.CreateConnection();
        // Non-positive IDs are dropped and repeats removed before joining, so [3, 0, 3, 5] is sent
        // as "3,5".
        var cleanPurposeIds = purposeIds.Where(id => id > 0).Distinct().ToList();
        await connection.ExecuteAsync("dbo.Scene_SavePurposes", new
        {
            SceneID = sceneId,
            PurposeTypeIDs = string.Join(',', cleanPurposeIds)
        }, commandType: CommandType.StoredProcedure);
    }

    public async Task SaveMetricValuesAsync(int sceneId, IEnumerable<SceneMetricValue> metricValues)
    {
        using var connection = _connectionFactory.CreateConnection();
        // Each metric is saved in its own call, with no transaction around the loop. If one call
        // fails, the earlier ones stay saved and the rest are not sent. Values are neither
        // filtered nor deduplicated here, so a repeated MetricTypeID is sent once per occurrence,
        // in input order.
        foreach (var metric in metricValues)
        {
            await connection.ExecuteAsync("dbo.SceneMetric_SaveValue", new
            {
                SceneID = sceneId,
                MetricTypeID = metric.MetricTypeID,
                Value = metric.Value,
                Notes = metric.Notes
            }, commandType: CommandType.StoredProcedure);
        }
    }

    public async Task<IReadOnlyList<SceneMetricType>> ListMetricTypesAsync(int projectId)
    {
        using var connection = _connectionFactory.CreateConnection();
        var rows = await connection.QueryAsync<SceneMetricType>("dbo.SceneMetric_ListByProject", new { ProjectID = projectId }, commandType: CommandType.StoredProcedure);
        return rows.ToList();
    }

    public async Task ArchiveAsync(int sceneId)
    {
        using var connection = _connectionFactory.CreateConnection();
        await connection.ExecuteAsync("dbo.Scene_Archive", new { SceneID = sceneId }, commandType: CommandType.StoredProcedure);
    }

    /// <summary>
    /// The direction text goes to the procedure exactly as given. Which values are accepted is
    /// decided there.
    /// </summary>
    public async Task MoveAsync(int sceneId, string direction)
    {
        using var connection = _connectionFactory.CreateConnection();
        await connection.ExecuteAsync("dbo.Scene_Move", new { SceneID = sceneId, Direction = direction }, commandType: CommandType.StoredProcedure);
    }

    public async Task<IReadOnlyList<ChapterOption>> ListChapterOptionsAsync(int projectId)
    {
        using var connection = _connectionFactory.CreateConnection();
        var rows = await connection.QueryAsync<ChapterOption>("dbo.ChapterOption_ListByProject", new { ProjectID = projectId }, commandType: CommandType.StoredProcedure);
        return rows.ToList();
    }

    public async Task<SceneMovePreview?> GetMovePreviewAsync(int sceneId, int targetChapterId, string position)
    {
        using var connection = _connectionFactory.CreateConnection();
        // Yields null when the procedure returns no preview row.
        return await connection.QuerySingleOrDefaultAsync<SceneMovePreview>(
            "dbo.SceneMovePreview_Get",
            new { SceneID = sceneId, TargetChapterID = targetChapterId, Position = position },
            commandType: CommandType.StoredProcedure);
    }

    public async Task MoveToChapterAsync(int sceneId, int targetChapterId, string position, bool renumber)
    {
        using var connection = _connectionFactory.CreateConnection();
        // The move and the optional renumbering happen in this single procedure call.
        await connection.ExecuteAsync(
            "dbo.Scene_MoveToChapter",
            new { SceneID = sceneId, TargetChapterID = targetChapterId, Position = position, Renumber = renumber },
            commandType: CommandType.StoredProcedure);
    }

    public async Task MoveRelativeAsync(int sceneId, int anchorSceneId, string position)
    {
        using var connection = _connectionFactory.CreateConnection();
        await connection.ExecuteAsync(
            "dbo.Scene_MoveRelative",
            new { SceneID = sceneId, AnchorSceneID = anchorSceneId, Position = position },
            commandType: CommandType.StoredProcedure);
    }

    public async Task RenumberChapterAsync(int chapterId)
    {
        using var connection = _connectionFactory.CreateConnection();
        await connection.ExecuteAsync("dbo.Scene_RenumberChapter", new { ChapterID = chapterId }, commandType: CommandType.StoredProcedure);
    }
}
