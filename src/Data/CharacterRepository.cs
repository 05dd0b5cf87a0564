/*
 * Maps character-related reads and writes onto stored procedures through Dapper, with one
 * short-lived connection per call. Each method asks the injected factory for a new connection and
 * runs a single procedure with an anonymous parameter object, whose property names become the
 * parameter names. The connection is disposed when the method returns. List methods buffer rows
 * into lists, so nothing reads from the connection after disposal. Save methods expect the
 * procedure to return exactly one integer, while archive and delete calls return nothing. The
 * three multi-result methods read their grids in a fixed order that must match the order in which
 * the procedure emits its result sets.
 */
using System.Data;
using Dapper;
using PlotLine.Models;

namespace PlotLine.Data;

public sealed class CharacterRepository : ICharacterRepository
{
    /// <summary>
    /// Source of fresh connections; no connection is kept between calls, so the repository holds no
    /// per-call state.
    /// </summary>
    private readonly ISqlConnectionFactory _connectionFactory;

    public CharacterRepository(ISqlConnectionFactory connectionFactory) => _connectionFactory = connectionFactory;

    /// <summary>
    /// Loads every lookup list in one round trip; each ReadAsync consumes the next result set, so
    /// the property order below is the contract with the procedure's result-set order.
    /// </summary>
    public async Task<CharacterLookupData> GetLookupsAsync()
    {
        using var connection = _connectionFactory.CreateConnection();
        // The grid reader is declared after the connection, so it is disposed first when the
        // method exits.
        using var result = await connection.QueryMultipleAsync("dbo.CharacterLookup_All", commandType: CommandType.StoredProcedure);
        return new CharacterLookupData
        {
            RoleTypes = (await result.ReadAsync<CharacterRoleInSceneType>()).ToList(),
            PresenceTypes = (await result.ReadAsync<PresenceType>()).ToList(),
            AttributeTypes = (await result.ReadAsync<CharacterAttributeType>()).ToList(),
            KnowledgeStates = (await result.ReadAsync<KnowledgeState>()).ToList(),
            RelationshipTypes = (await result.ReadAsync<RelationshipType>()).ToList(),
            RelationshipStates = (await result.ReadAsync<RelationshipState>()).ToList(),
            RelationshipCategories = (await result.ReadAsync<RelationshipCategory>()).ToList()
        };
    }

    /// <summary>
    /// ToList buffers the rows while the connection is still open; a project with no characters
    /// simply yields an empty list.
    /// </summary>
    public async Task<IReadOnlyList<Character>> ListCharactersAsync(int projectId)
    {
        using var connection = _connectionFactory.CreateConnection();
        var rows = await connection.QueryAsync<Character>("dbo.Character_ListByProject", new { ProjectID = projectId }, commandType: CommandType.StoredProcedure);
        return rows.ToList();
    }

    /// <summary>
    /// Returns null when the procedure yields no row, and Dapper throws if it yields more than one.
    /// </summary>
    public async Task<Character?> GetCharacterAsync(int characterId)
    {
        using var connection = _connectionFactory.CreateConnection();
        return await connection.QuerySingleOrDefaultAsync<Character>("dbo.Character_Get", new { CharacterID = characterId }, commandType: CommandType.StoredProcedure);
    }

    /// <summary>
    /// Sends every editable field, including the id, in one call; QuerySingleAsync throws unless
    /// the procedure returns exactly one row, whose first column is read as the integer result.
    /// </summary>
    public async Task<int> SaveCharacterAsync(Character character)
    {
        using var connection = _connectionFactory.CreateConnection();
        // Null properties, such as an unset birth date, are sent as database nulls; renaming any
        // property here also renames the parameter the procedure receives.
        return await connection.QuerySingleAsync<int>("dbo.Character_Save", new
        {
            character.CharacterID,
            character.ProjectID,
            character.CharacterName,
            character.ShortName,
            character.Sex,
            character.BirthDate,
            character.AgeAtSeriesStart,
            character.AgeReferenceSceneID,
            character.Height,
            character.EyeColour,
            character.CharacterImportance,
            character.ShowInQuickAddBar,
            character.DefaultDescription
        }, commandType: CommandType.StoredProcedure);
    }

    /// <summary>
    /// The affected-row count from ExecuteAsync is discarded, so an id that matches nothing is not
    /// reported here.
    /// </summary>
    public async Task ArchiveCharacterAsync(int characterId)
    {
        using var connection = _connectionFactory.CreateConnection();
        await connection.ExecuteAsync("dbo.Character_Archive", new { CharacterID = characterId }, commandType: CommandType.StoredProcedure);
    }

    /// <summary>
    /// Lists the appearance rows of one scene, buffered into a list before the connection closes.
    /// </summary>
    public async Task<IReadOnlyList<SceneCharacter>> ListSceneCharactersAsync(int sceneId)
    {
        using var connection = _connectionFactory.CreateConnection();
        var rows = await connection.QueryAsync<SceneCharacter>("dbo.SceneCharacter_ListByScene", new { SceneID = sceneId }, commandType: CommandType.StoredProcedure);
        return rows.ToList();
    }

    /// <summary>
    /// Follows the same single-integer save pattern as SaveCharacterAsync; the role, presence and
    /// three location ids are forwarded as the model holds them, and this method does not check
    /// them.
    /// </summary>
    public async Task<int> SaveSceneCharacterAsync(SceneCharacter sceneCharacter)
    {
        using var connection = _connectionFactory.CreateConnection();
        return await connection.QuerySingleAsync<int>("dbo.SceneCharacter_Save", new
        {
            sceneCharacter.SceneCharacterID,
            sceneCharacter.SceneID,
            sceneCharacter.CharacterID,
            sceneCharacter.RoleInSceneTypeID,
            sceneCharacter.PresenceTypeID,
            sceneCharacter.LocationID,
            sceneCharacter.EntryLocationID,
            sceneCharacter.ExitLocationID,
            sceneCharacter.AppearanceNotes,
            sceneCharacter.OutfitDescription,
            sceneCharacter.PhysicalCondition,
            sceneCharacter.EmotionalState,
            sceneCharacter.KnowledgeNotes
        }, commandType: CommandType.StoredProcedure);
    }

    /// <summary>
    /// Deletes one appearance row; the affected-row count is discarded.
    /// </summary>
    public async Task DeleteSceneCharacterAsync(int sceneCharacterId)
    {
        using var connection = _connectionFactory.CreateConnection();
        await connection.ExecuteAsync("dbo.SceneCharacter_Delete", new { SceneCharacterID = sceneCharacterId }, commandType: CommandType.StoredProcedure);
    }

    /// <summary>
    /// No sorting happens here, so any ordering of a character's attribute events comes from the
    /// procedure.
    /// </summary>
    public async Task<IReadOnlyList<CharacterAttributeEvent>> ListAttributeEventsByCharacterAsync(int characterId)
    {
        using var connection = _connectionFactory.CreateConnection();
        var rows = await connection.QueryAsync<CharacterAttributeEvent>("dbo.CharacterAttributeEvent_ListByCharacter", new { CharacterID = characterId }, commandType: CommandType.StoredProcedure);
        return rows.ToList();
    }

    /// <summary>
    /// Each event ties an attribute type and value to a character at a scene; the procedure's
    /// single integer result is returned as is.
    /// </summary>
    public async Task<int> SaveAttributeEventAsync(CharacterAttributeEvent attributeEvent)
    {
        using var connection = _connectionFactory.CreateConnection();
        return await connection.QuerySingleAsync<int>("dbo.CharacterAttributeEvent_Save", new
        {
            attributeEvent.CharacterAttributeEventID,
            attributeEvent.CharacterID,
            attributeEvent.CharacterAttributeTypeID,
            attributeEvent.SceneID,
            attributeEvent.AttributeValue,
            attributeEvent.Description
        }, commandType: CommandType.StoredProcedure);
    }

    /// <summary>
    /// Knowledge rows can be fetched from either side, by scene here or by character below, and
    /// both are mapped to the same model type.
    /// </summary>
    public async Task<IReadOnlyList<CharacterKnowledgeItem>> ListKnowledgeBySceneAsync(int sceneId)
    {
        using var connection = _connectionFactory.CreateConnection();
        var rows = await connection.QueryAsync<CharacterKnowledgeItem>("dbo.CharacterKnowledge_ListByScene", new { SceneID = sceneId }, commandType: CommandType.StoredProcedure);
        return rows.ToList();
    }

    public async Task<IReadOnlyList<CharacterKnowledgeItem>> ListKnowledgeByCharacterAsync(int characterId)
    {
        using var connection = _connectionFactory.CreateConnection();
        var rows = await connection.QueryAsync<CharacterKnowledgeItem>("dbo.CharacterKnowledge_ListByCharacter", new { CharacterID = characterId }, commandType: CommandType.StoredProcedure);
        return rows.ToList();
    }

    /// <summary>
    /// A knowledge row can reference a story asset, a plot thread and a source event; all are
    /// forwarded unchanged, and this method enforces no rule about which of them must be set.
    /// </summary>
    public async Task<int> SaveKnowledgeAsync(CharacterKnowledgeItem knowledge)
    {
        using var connection = _connectionFactory.CreateConnection();
        return await connection.QuerySingleAsync<int>("dbo.CharacterKnowledge_Save", new
        {
            knowledge.CharacterKnowledgeID,
            knowledge.CharacterID,
            knowledge.StoryAssetID,
            knowledge.PlotThreadID,
            knowledge.SceneID,
            knowledge.KnowledgeStateID,
            knowledge.SourceEventID,
            knowledge.Description
        }, commandType: CommandType.StoredProcedure);
    }

    /// <summary>
    /// Removes one knowledge row by its id; nothing is returned to the caller.
    /// </summary>
    public async Task DeleteKnowledgeAsync(int characterKnowledgeId)
    {
        using var connection = _connectionFactory.CreateConnection();
        await connection.ExecuteAsync("dbo.CharacterKnowledge_Delete", new { CharacterKnowledgeID = characterKnowledgeId }, commandType: CommandType.StoredProcedure);
    }

    /// <summary>
    /// Lists all relationships in a project, mapped with the same model type as the per-character
    /// and initial lists.
    /// </summary>
    public async Task<IReadOnlyList<CharacterRelationship>> ListRelationshipsByProjectAsync(int projectId)
    {
        using var connection = _connectionFactory.CreateConnection();
        var rows = await connection.QueryAsync<CharacterRelationship>("dbo.Relationship_ListByProject", new { ProjectID = projectId }, commandType: CommandType.StoredProcedure);
        return rows.ToList();
    }

    public async Task<IReadOnlyList<CharacterRelationship>> ListRelationshipsByCharacterAsync(int characterId)
    {
        using var connection = _connectionFactory.CreateConnection();
        var rows = await connection.QueryAsync<CharacterRelationship>("dbo.Relationship_ListByCharacter", new { CharacterID = characterId }, commandType: CommandType.StoredProcedure);
        return rows.ToList();
    }

    /// <summary>
    /// Carries both the ongoing fields (permanence, start and end scene) and the initial-state
    /// fields (book, state, intensity, reader knowledge) in one call, so the same procedure
    /// receives both sets whichever kind of row is being saved.
    /// </summary>
    public async Task<int> SaveRelationshipAsync(CharacterRelationship relationship)
    {
        using var connection = _connectionFactory.CreateConnection();
        return await connection.QuerySingleAsync<int>("dbo.Relationship_Save", new
        {
            relationship.CharacterRelationshipID,
            relationship.ProjectID,
            relationship.CharacterAID,
            relationship.CharacterBID,
            relationship.RelationshipTypeID,
            relationship.IsPermanent,
            relationship.StartSceneID,
            relationship.EndSceneID,
            relationship.IsKnownToReader,
            relationship.Notes,
            relationship.IsInitialRelationship,
            relationship.InitialBookID,
            relationship.ReaderInitiallyKnows,
            relationship.InitialRelationshipStateID,
            relationship.InitialIntensity,
            relationship.IsReciprocal
        }, commandType: CommandType.StoredProcedure);
    }

    /// <summary>
    /// Uses a separate procedure for one character's initial relationships but returns the same
    /// model type as the other relationship lists.
    /// </summary>
    public async Task<IReadOnlyList<CharacterRelationship>> ListInitialRelationshipsByCharacterAsync(int characterId)
    {
        using var connection = _connectionFactory.CreateConnection();
        var rows = await connection.QueryAsync<CharacterRelationship>("dbo.Relationship_ListInitialByCharacter", new { CharacterID = characterId }, commandType: CommandType.StoredProcedure);
        return rows.ToList();
    }

    /// <summary>
    /// Relationships are archived through their own procedure, while relationship events are
    /// removed through a delete procedure further down.
    /// </summary>
    public async Task ArchiveRelationshipAsync(int characterRelationshipId)
    {
        using var connection = _connectionFactory.CreateConnection();
        await connection.ExecuteAsync("dbo.Relationship_Archive", new { CharacterRelationshipID = characterRelationshipId }, commandType: CommandType.StoredProcedure);
    }

    /// <summary>
    /// Relationship events by scene or by character share one model type and differ only in
    /// procedure and key.
    /// </summary>
    public async Task<IReadOnlyList<RelationshipEvent>> ListRelationshipEventsBySceneAsync(int sceneId)
    {
        using var connection = _connectionFactory.CreateConnection();
        var rows = await connection.QueryAsync<RelationshipEvent>("dbo.RelationshipEvent_ListByScene", new { SceneID = sceneId }, commandType: CommandType.StoredProcedure);
        return rows.ToList();
    }

    public async Task<IReadOnlyList<RelationshipEvent>> ListRelationshipEventsByCharacterAsync(int characterId)
    {
        using var connection = _connectionFactory.CreateConnection();
        var rows = await connection.QueryAsync<RelationshipEvent>("dbo.RelationshipEvent_ListByCharacter", new { CharacterID = characterId }, commandType: CommandType.StoredProcedure);
        return rows.ToList();
    }

    /// <summary>
    /// Records a relationship's state and intensity at a scene; the single integer the procedure
    /// returns is passed back.
    /// </summary>
    public async Task<int> SaveRelationshipEventAsync(RelationshipEvent relationshipEvent)
    {
        using var connection = _connectionFactory.CreateConnection();
        return await connection.QuerySingleAsync<int>("dbo.RelationshipEvent_Save", new
        {
            relationshipEvent.RelationshipEventID,
            relationshipEvent.CharacterRelationshipID,
            relationshipEvent.SceneID,
            relationshipEvent.RelationshipStateID,
            relationshipEvent.Intensity,
            relationshipEvent.IsKnownToOtherCharacter,
            relationshipEvent.Description
        }, commandType: CommandType.StoredProcedure);
    }

    /// <summary>
    /// Deletes one relationship event; the affected-row count is discarded.
    /// </summary>
    public async Task DeleteRelationshipEventAsync(int relationshipEventId)
    {
        using var connection = _connectionFactory.CreateConnection();
        await connection.ExecuteAsync("dbo.RelationshipEvent_Delete", new { RelationshipEventID = relationshipEventId }, commandType: CommandType.StoredProcedure);
    }

    /// <summary>
    /// Returns a tuple, so callers get characters and their scene appearances from one procedure
    /// call; a null bookId is sent as a database null.
    /// </summary>
    public async Task<(IReadOnlyList<Character> Characters, IReadOnlyList<SceneCharacter> Appearances)> GetTimelineAsync(int projectId, int? bookId)
    {
        using var connection = _connectionFactory.CreateConnection();
        using var result = await connection.QueryMultipleAsync("dbo.CharacterTimeline_GetByProject", new { ProjectID = projectId, BookID = bookId }, commandType: CommandType.StoredProcedure);
        // Characters must be read before appearances to match the procedure's result-set order;
        // swapping these two reads would map each set to the wrong type.
        var characters = (await result.ReadAsync<Character>()).ToList();
        var appearances = (await result.ReadAsync<SceneCharacter>()).ToList();
        return (characters, appearances);
    }

    /// <summary>
    /// Fetches everything the relationship map needs in one round trip, as seven result sets read
    /// strictly in the order listed below.
    /// </summary>
    public async Task<RelationshipMapData> GetRelationshipMapAsync(int projectId)
    {
        using var connection = _connectionFactory.CreateConnection();
        using var result = await connection.QueryMultipleAsync("dbo.RelationshipMap_GetByProject", new { ProjectID = projectId }, commandType: CommandType.StoredProcedure);
        // Object-initialiser assignments run top to bottom, so this listing order is the read
        // order and must match the procedure's output.
        return new RelationshipMapData
        {
            Characters = (await result.ReadAsync<Character>()).ToList(),
            Books = (await result.ReadAsync<Book>()).ToList(),
            Chapters = (await result.ReadAsync<Chapter>()).ToList(),
            Scenes = (await result.ReadAsync<Scene>()).ToList(),
            Relationships = (await result.ReadAsync<CharacterRelationship>()).ToList(),
            RelationshipEvents = (await result.ReadAsync<RelationshipEvent>()).ToList(),
            RelationshipCategories = (await result.ReadAsync<RelationshipCategory>()).ToList()
        };
    }
}
