/*
 * Reads and writes story assets, their events, dependencies and custody records through stored
 * procedures. Every public method opens its own connection from the injected factory, makes one
 * Dapper call and disposes the connection when it returns, so no connection or transaction is
 * shared between calls. Parameters go in as anonymous objects whose property names Dapper binds to
 * procedure parameters by name. List methods copy rows into lists, the two multi-set readers
 * consume result sets in a fixed order, and save methods return the single integer the procedure
 * selects.
 */
using System.Data;
using Dapper;
using PlotLine.Models;

namespace PlotLine.Data;

/// <summary>
/// Holds no state except the factory, so one instance can serve concurrent callers as far as this
/// class is concerned; each call gets a fresh connection.
/// </summary>
public sealed class AssetRepository : IAssetRepository
{
    private readonly ISqlConnectionFactory _connectionFactory;

    /// <summary>
    /// The factory is stored without a null check, so a null factory only fails at the first call.
    /// </summary>
    public AssetRepository(ISqlConnectionFactory connectionFactory) => _connectionFactory = connectionFactory;

    public async Task<AssetLookupData> GetLookupsAsync()
    {
        using var connection = _connectionFactory.CreateConnection();
        // The procedure returns several result sets on one command, read below through the
        // disposable grid reader.
        using var result = await connection.QueryMultipleAsync("dbo.AssetLookup_All", commandType: CommandType.StoredProcedure);

        // Object initializer assignments run top to bottom, so each ReadAsync consumes the next
        // result set in sequence; reordering these lines would map result sets onto the wrong
        // types or fail the mapping.
        return new AssetLookupData
        {
            AssetKinds = (await result.ReadAsync<AssetKind>()).ToList(),
            AssetStates = (await result.ReadAsync<AssetState>()).ToList(),
            AssetEventTypes = (await result.ReadAsync<AssetEventType>()).ToList(),
            AssetDependencyTypes = (await result.ReadAsync<AssetDependencyType>()).ToList(),
            AssetCustodyEventTypes = (await result.ReadAsync<AssetCustodyEventType>()).ToList(),
            CustodyRoles = (await result.ReadAsync<CustodyRole>()).ToList()
        };
    }

    public async Task<IReadOnlyList<StoryAsset>> ListAssetsAsync(int projectId)
    {
        using var connection = _connectionFactory.CreateConnection();
        var rows = await connection.QueryAsync<StoryAsset>(
            "dbo.StoryAsset_ListByProject",
            new { projectId },
            commandType: CommandType.StoredProcedure);

        // ToList turns the rows into a list that satisfies the read-only list return type; an
        // unknown project yields an empty list, not null.
        return rows.ToList();
    }

    public async Task<StoryAsset?> GetAssetAsync(int storyAssetId)
    {
        using var connection = _connectionFactory.CreateConnection();
        // Zero rows give null and more than one row throws, so the procedure must return at most
        // one row per id.
        return await connection.QuerySingleOrDefaultAsync<StoryAsset>(
            "dbo.StoryAsset_Get",
            new { storyAssetId },
            commandType: CommandType.StoredProcedure);
    }

    public async Task<int> SaveAssetAsync(StoryAsset asset)
    {
        using var connection = _connectionFactory.CreateConnection();
        // QuerySingleAsync throws unless the procedure returns exactly one row with one value, so
        // a save whose procedure selects nothing surfaces as an exception here.
        return await connection.QuerySingleAsync<int>(
            "dbo.StoryAsset_Save",
            new
            {
                storyAssetId = asset.StoryAssetID,
                projectId = asset.ProjectID,
                assetName = asset.AssetName,
                assetKindId = asset.AssetKindID,
                description = asset.Description,
                importance = asset.Importance,
                currentStateId = asset.CurrentStateID,
                currentLocationId = asset.CurrentLocationID,
                isResolved = asset.IsResolved,
                showInQuickAddBar = asset.ShowInQuickAddBar
            },
            commandType: CommandType.StoredProcedure);
    }

    public async Task ArchiveAssetAsync(int storyAssetId)
    {
        using var connection = _connectionFactory.CreateConnection();
        // Calls the archive procedure rather than a delete procedure and discards the affected-row
        // count, so an unknown id passes silently.
        await connection.ExecuteAsync("dbo.StoryAsset_Archive", new { storyAssetId }, commandType: CommandType.StoredProcedure);
    }

    public async Task<IReadOnlyList<AssetEvent>> ListEventsBySceneAsync(int sceneId)
    {
        using var connection = _connectionFactory.CreateConnection();
        var rows = await connection.QueryAsync<AssetEvent>(
            "dbo.AssetEvent_ListByScene",
            new { sceneId },
            commandType: CommandType.StoredProcedure);

        return rows.ToList();
    }

    public async Task<IReadOnlyList<AssetEvent>> ListEventsByAssetAsync(int storyAssetId)
    {
        using var connection = _connectionFactory.CreateConnection();
        var rows = await connection.QueryAsync<AssetEvent>(
            "dbo.AssetEvent_ListByAsset",
            new { storyAssetId },
            commandType: CommandType.StoredProcedure);

        return rows.ToList();
    }

    /// <summary>
    /// Same single-value contract as SaveAssetAsync; both state ids are passed through unchanged,
    /// including null when the model allows it.
    /// </summary>
    public async Task<int> SaveEventAsync(AssetEvent assetEvent)
    {
        using var connection = _connectionFactory.CreateConnection();
        return await connection.QuerySingleAsync<int>(
            "dbo.AssetEvent_Save",
            new
            {
                assetEventId = assetEvent.AssetEventID,
                storyAssetId = assetEvent.StoryAssetID,
                sceneId = assetEvent.SceneID,
                assetEventTypeId = assetEvent.AssetEventTypeID,
                fromStateId = assetEvent.FromStateID,
                toStateId = assetEvent.ToStateID,
                eventTitle = assetEvent.EventTitle,
                eventDescription = assetEvent.EventDescription
            },
            commandType: CommandType.StoredProcedure);
    }

    public async Task DeleteEventAsync(int assetEventId)
    {
        using var connection = _connectionFactory.CreateConnection();
        // The affected-row count is ignored, so deleting a missing event raises no error here.
        await connection.ExecuteAsync("dbo.AssetEvent_Delete", new { assetEventId }, commandType: CommandType.StoredProcedure);
    }

    public async Task<IReadOnlyList<AssetDependency>> ListDependenciesByAssetAsync(int storyAssetId)
    {
        using var connection = _connectionFactory.CreateConnection();
        var rows = await connection.QueryAsync<AssetDependency>(
            "dbo.AssetDependency_ListByAsset",
            new { storyAssetId },
            commandType: CommandType.StoredProcedure);

        return rows.ToList();
    }

    /// <summary>
    /// Source and target ids are passed exactly as given; nothing here stops a dependency from
    /// pointing an asset at itself.
    /// </summary>
    public async Task<int> SaveDependencyAsync(AssetDependency dependency)
    {
        using var connection = _connectionFactory.CreateConnection();
        return await connection.QuerySingleAsync<int>(
            "dbo.AssetDependency_Save",
            new
            {
                assetDependencyId = dependency.AssetDependencyID,
                sourceAssetId = dependency.SourceAssetID,
                targetAssetId = dependency.TargetAssetID,
                assetDependencyTypeId = dependency.AssetDependencyTypeID,
                sourceRequiredStateId = dependency.SourceRequiredStateID,
                targetBlockedStateId = dependency.TargetBlockedStateID,
                description = dependency.Description
            },
            commandType: CommandType.StoredProcedure);
    }

    public async Task DeleteDependencyAsync(int assetDependencyId)
    {
        using var connection = _connectionFactory.CreateConnection();
        await connection.ExecuteAsync("dbo.AssetDependency_Delete", new { assetDependencyId }, commandType: CommandType.StoredProcedure);
    }

    public async Task<IReadOnlyList<AssetCustodyEvent>> ListCustodyBySceneAsync(int sceneId)
    {
        using var connection = _connectionFactory.CreateConnection();
        var rows = await connection.QueryAsync<AssetCustodyEvent>(
            "dbo.AssetCustodyEvent_ListByScene",
            new { sceneId },
            commandType: CommandType.StoredProcedure);

        return rows.ToList();
    }

    public async Task<IReadOnlyList<AssetCustodyEvent>> ListCustodyByAssetAsync(int storyAssetId)
    {
        using var connection = _connectionFactory.CreateConnection();
        var rows = await connection.QueryAsync<AssetCustodyEvent>(
            "dbo.AssetCustodyEvent_ListByAsset",
            new { storyAssetId },
            commandType: CommandType.StoredProcedure);

        return rows.ToList();
    }

    /// <summary>
    /// Custodians arrive outside the model as a name string, a set of character ids and one role id
    /// applied to all of them.
    /// </summary>
    public async Task<int> SaveCustodyEventAsync(AssetCustodyEvent custodyEvent, string? custodianNames, IEnumerable<int> custodianCharacterIds, int custodyRoleId)
    {
        using var connection = _connectionFactory.CreateConnection();
        return await connection.QuerySingleAsync<int>(
            "dbo.AssetCustodyEvent_Save",
            new
            {
                assetCustodyEventId = custodyEvent.AssetCustodyEventID,
                storyAssetId = custodyEvent.StoryAssetID,
                sceneId = custodyEvent.SceneID,
                assetCustodyEventTypeId = custodyEvent.AssetCustodyEventTypeID,
                description = custodyEvent.Description,
                custodianNames = custodianNames,
                custodianCharacterIds = string.Join(',', custodianCharacterIds.Where(id => id > 0).Distinct()),
                custodyRoleId = custodyRoleId
            },
            commandType: CommandType.StoredProcedure);
    }

    public async Task DeleteCustodyEventAsync(int assetCustodyEventId)
    {
        using var connection = _connectionFactory.CreateConnection();
        // As with the other deletes, a missing id is not reported.
        await connection.ExecuteAsync("dbo.AssetCustodyEvent_Delete", new { assetCustodyEventId }, commandType: CommandType.StoredProcedure);
    }

    /// <summary>
    /// Returns assets and events as a tuple from one round trip instead of two separate list calls.
    /// </summary>
    public async Task<(IReadOnlyList<StoryAsset> Assets, IReadOnlyList<AssetEvent> Events)> GetTimelineAsync(int projectId, int? bookId)
    {
        using var connection = _connectionFactory.CreateConnection();
        // A null bookId is sent as a database null; how the procedure scopes the timeline in that
        // case is up to the procedure.
        using var result = await connection.QueryMultipleAsync(
            "dbo.AssetTimeline_GetByProject",
            new { projectId, bookId },
            commandType: CommandType.StoredProcedure);

        // Assets must be read before events because the grid reader only moves forward through
        // result sets.
        var assets = (await result.ReadAsync<StoryAsset>()).ToList();
        var events = (await result.ReadAsync<AssetEvent>()).ToList();
        return (assets, events);
    }

    /// <summary>
    /// Runs a check procedure and returns whatever issue rows it yields; an empty list means the
    /// procedure reported nothing for that asset, scene and target state.
    /// </summary>
    public async Task<IReadOnlyList<AssetDependencyIssue>> CheckDependencyIssuesAsync(int storyAssetId, int sceneId, int? toStateId)
    {
        using var connection = _connectionFactory.CreateConnection();
        // toStateId may be null and is passed as a database null alongside the asset and scene
        // ids.
        var rows = await connection.QueryAsync<AssetDependencyIssue>(
            "dbo.AssetDependency_CheckForEvent",
            new { storyAssetId, sceneId, toStateId },
            commandType: CommandType.StoredProcedure);

        return rows.ToList();
    }
}
