/*
 * Reads and writes locations, the links between them and where story assets sit in each scene,
 * each method making one Dapper stored procedure call. Every method creates its own connection
 * from the injected factory and disposes it before returning, so calls share no state and can be
 * made in any order. Lists come back as materialised lists, a single read may be null, saves hand
 * back the one integer the procedure selects, and archive or delete calls return nothing.
 */
using System.Collections.Generic;
using System.Data;
using PlotLine.Models;
using System.Linq;
using System.Threading.Tasks;
using Dapper;

namespace PlotLine.Data;

public sealed class LocationRepository : ILocationRepository
{
    /// <summary>
    /// The only field: the repository keeps the factory, never a live connection, so nothing stays
    /// open between calls.
    /// </summary>
    private readonly ISqlConnectionFactory _connectionFactory;

    public LocationRepository(ISqlConnectionFactory connectionFactory)
        => _connectionFactory = connectionFactory;

    public async Task<LocationLookupData> GetLookupsAsync()
    {
        using var connection = _connectionFactory.CreateConnection();
        using var result = await connection.QueryMultipleAsync(
            "dbo.LocationLookup_All",
            commandType: CommandType.StoredProcedure);

        // QueryMultipleAsync yields result sets in the order the procedure emits them, and the
        // initializer reads them top to bottom, so the first set becomes LocationTypes and the
        // second RelationshipTypes; swapping the two lines would bind each set to the wrong type.
        // The reader is disposed before the connection because using variables are disposed in
        // reverse order.
        return new LocationLookupData
        {
            LocationTypes = (await result.ReadAsync<LocationType>()).ToList(),
            RelationshipTypes = (await result.ReadAsync<LocationRelationshipType>()).ToList()
        };
    }

    public async Task<IReadOnlyList<LocationItem>> ListByProjectAsync(int projectId)
    {
        using var connection = _connectionFactory.CreateConnection();
        var rows = await connection.QueryAsync<LocationItem>(
            "dbo.Location_ListByProject",
            new { ProjectID = projectId },
            commandType: CommandType.StoredProcedure);
        // ToList turns Dapper's enumerable into a List, which satisfies the IReadOnlyList return
        // type; a project with no rows yields an empty list, not null.
        return rows.ToList();
    }

    public async Task<LocationItem?> GetAsync(int locationId)
    {
        using var connection = _connectionFactory.CreateConnection();
        // QuerySingleOrDefaultAsync gives null when the procedure returns no row, for example for
        // an unknown ID, and throws if it returns more than one.
        return await connection.QuerySingleOrDefaultAsync<LocationItem>(
            "dbo.Location_Get",
            new { LocationID = locationId },
            commandType: CommandType.StoredProcedure);
    }

    public async Task<int> SaveAsync(LocationItem location)
    {
        using var connection = _connectionFactory.CreateConnection();
        // The anonymous object's property names become the procedure's parameter names, so
        // explicit names like LocationID and inferred ones like ProjectID must match the procedure
        // exactly. QuerySingleAsync demands exactly one row and the caller gets its first column
        // as the int result.
        return await connection.QuerySingleAsync<int>(
            "dbo.Location_Save",
            new
            {
                LocationID = location.LocationID,
                location.ProjectID,
                location.ParentLocationID,
                LocationName = location.LocationName,
                LocationTypeID = location.LocationTypeID,
                Description = location.Description,
                location.ShowInQuickAddBar
            },
            commandType: CommandType.StoredProcedure);
    }

    public async Task ArchiveAsync(int locationId)
    {
        using var connection = _connectionFactory.CreateConnection();
        // The affected-row count from ExecuteAsync is discarded, so an ID that matches nothing is
        // not reported by this code.
        await connection.ExecuteAsync(
            "dbo.Location_Archive",
            new { LocationID = locationId },
            commandType: CommandType.StoredProcedure);
    }

    public async Task<IReadOnlyList<LocationRelationship>> ListRelationshipsByProjectAsync(int projectId)
    {
        using var connection = _connectionFactory.CreateConnection();
        var rows = await connection.QueryAsync<LocationRelationship>(
            "dbo.LocationRelationship_ListByProject",
            new { ProjectID = projectId },
            commandType: CommandType.StoredProcedure);
        return rows.ToList();
    }

    public async Task<IReadOnlyList<LocationRelationship>> ListRelationshipsByLocationAsync(int locationId)
    {
        using var connection = _connectionFactory.CreateConnection();
        var rows = await connection.QueryAsync<LocationRelationship>(
            "dbo.LocationRelationship_ListByLocation",
            new { LocationID = locationId },
            commandType: CommandType.StoredProcedure);
        return rows.ToList();
    }

    public async Task<int> SaveRelationshipAsync(LocationRelationship relationship)
    {
        using var connection = _connectionFactory.CreateConnection();
        // All relationship fields, including the direction flag, strength and the hearing, sight
        // and travel flags, go in one call; the names sent here must match the procedure's
        // parameters.
        return await connection.QuerySingleAsync<int>(
            "dbo.LocationRelationship_Save",
            new
            {
                LocationRelationshipID = relationship.LocationRelationshipID,
                relationship.FromLocationID,
                relationship.ToLocationID,
                relationship.LocationRelationshipTypeID,
                relationship.IsBidirectional,
                relationship.Strength,
                relationship.CanHearNormalSpeech,
                relationship.CanHearLoudNoise,
                relationship.CanSeeMovement,
                relationship.CanSeeClearly,
                relationship.CanTravelDirectly,
                relationship.Notes
            },
            commandType: CommandType.StoredProcedure);
    }

    public async Task ArchiveRelationshipAsync(int locationRelationshipId)
    {
        using var connection = _connectionFactory.CreateConnection();
        await connection.ExecuteAsync(
            "dbo.LocationRelationship_Archive",
            new { LocationRelationshipID = locationRelationshipId },
            commandType: CommandType.StoredProcedure);
    }

    public async Task<IReadOnlyList<SceneAssetLocation>> ListSceneAssetLocationsAsync(int sceneId)
    {
        using var connection = _connectionFactory.CreateConnection();
        var rows = await connection.QueryAsync<SceneAssetLocation>(
            "dbo.SceneAssetLocation_ListByScene",
            new { SceneID = sceneId },
            commandType: CommandType.StoredProcedure);
        return rows.ToList();
    }

    public async Task<int> SaveSceneAssetLocationAsync(SceneAssetLocation sceneAssetLocation, bool updateCurrentLocation)
    {
        using var connection = _connectionFactory.CreateConnection();
        // UpdateCurrentLocation is not read from the model but passed in by the caller, so the
        // same placement can be saved with that switch on or off.
        return await connection.QuerySingleAsync<int>(
            "dbo.SceneAssetLocation_Save",
            new
            {
                SceneAssetLocationID = sceneAssetLocation.SceneAssetLocationID,
                sceneAssetLocation.SceneID,
                sceneAssetLocation.StoryAssetID,
                sceneAssetLocation.LocationID,
                sceneAssetLocation.Description,
                UpdateCurrentLocation = updateCurrentLocation
            },
            commandType: CommandType.StoredProcedure);
    }

    public async Task DeleteSceneAssetLocationAsync(int sceneAssetLocationId)
    {
        using var connection = _connectionFactory.CreateConnection();
        await connection.ExecuteAsync(
            "dbo.SceneAssetLocation_Delete",
            new { SceneAssetLocationID = sceneAssetLocationId },
            commandType: CommandType.StoredProcedure);
    }

    /// <summary>
    /// The three by-location reads each run their own procedure and map to Scene, SceneCharacter or
    /// SceneAssetLocation, so gathering all three costs three connections and round trips.
    /// </summary>
    public async Task<IReadOnlyList<Scene>> ListScenesByLocationAsync(int locationId)
    {
        using var connection = _connectionFactory.CreateConnection();
        var rows = await connection.QueryAsync<Scene>(
            "dbo.LocationScene_ListByLocation",
            new { LocationID = locationId },
            commandType: CommandType.StoredProcedure);
        return rows.ToList();
    }

    public async Task<IReadOnlyList<SceneCharacter>> ListCharactersByLocationAsync(int locationId)
    {
        using var connection = _connectionFactory.CreateConnection();
        var rows = await connection.QueryAsync<SceneCharacter>(
            "dbo.LocationCharacter_ListByLocation",
            new { LocationID = locationId },
            commandType: CommandType.StoredProcedure);
        return rows.ToList();
    }

    public async Task<IReadOnlyList<SceneAssetLocation>> ListAssetsByLocationAsync(int locationId)
    {
        using var connection = _connectionFactory.CreateConnection();
        var rows = await connection.QueryAsync<SceneAssetLocation>(
            "dbo.SceneAssetLocation_ListByLocation",
            new { LocationID = locationId },
            commandType: CommandType.StoredProcedure);
        return rows.ToList();
    }
}
