/*
 * Serves the character pages and the character parts of the scene editor: lists, forms and the
 * detail page, plus saving characters, their scene appearances, attribute changes, knowledge and
 * relationships. Reads start from the character and then its project, and return null or an empty
 * model when either is missing. Writes map view models onto entities and hand them to the
 * character repository. Relationship writes share FindRelationshipAsync, so a pair that already
 * has a relationship of a type is matched in either order. DisplayAge formats an age for the
 * detail page.
 */
using PlotLine.Data;
using PlotLine.Models;
using PlotLine.ViewModels;

namespace PlotLine.Services;

/// <summary>
/// Characters and what happens to them in scenes. A character, list or form whose project cannot be
/// found comes back without that project, and the controller answers 404.
/// </summary>
public sealed class CharacterService(
    ICharacterRepository characters,
    IProjectRepository projects,
    IBookRepository books) : ICharacterService
{
    public async Task<CharacterListViewModel> GetCharactersAsync(int projectId)
    {
        // With no project, an empty model comes back and the character list is never queried.
        var project = await projects.GetAsync(projectId);
        return project is null
            ? new CharacterListViewModel()
            : new CharacterListViewModel { Project = project, Characters = await characters.ListCharactersAsync(projectId) };
    }

    /// <summary>
    /// Only ProjectID and the looked-up project are set on the new form.
    /// </summary>
    public async Task<CharacterEditViewModel> GetCreateCharacterAsync(int projectId) =>
        new() { ProjectID = projectId, Project = await projects.GetAsync(projectId) };

    public async Task<CharacterEditViewModel?> GetEditCharacterAsync(int characterId)
    {
        var character = await characters.GetCharacterAsync(characterId);
        var project = character is null ? null : await projects.GetAsync(character.ProjectID);
        // Copies every stored field into the form; null when the character or its project is
        // missing.
        return character is null || project is null ? null : new CharacterEditViewModel
        {
            CharacterID = character.CharacterID,
            ProjectID = character.ProjectID,
            CharacterName = character.CharacterName,
            ShortName = character.ShortName,
            Sex = character.Sex,
            BirthDate = character.BirthDate,
            AgeAtSeriesStart = character.AgeAtSeriesStart,
            Height = character.Height,
            EyeColour = character.EyeColour,
            CharacterImportance = character.CharacterImportance,
            ShowInQuickAddBar = character.ShowInQuickAddBar,
            DefaultDescription = character.DefaultDescription,
            Project = project
        };
    }

    public async Task<CharacterDetailViewModel?> GetCharacterDetailAsync(int characterId)
    {
        var character = await characters.GetCharacterAsync(characterId);
        var project = character is null ? null : await projects.GetAsync(character.ProjectID);
        if (character is null || project is null)
        {
            return null;
        }

        // The lookups supply the relationship type and state options built below.
        var lookups = await characters.GetLookupsAsync();
        // The events come in story order, so the last event of a relationship is its current state.
        var relationshipEvents = await characters.ListRelationshipEventsByCharacterAsync(characterId);
        // Each relationship listed here gets its own events and latest event in
        // CurrentRelationships.
        var relationships = await characters.ListRelationshipsByCharacterAsync(characterId);
        // Appearances come with the project's timeline, which spans every book when none is given.
        var timeline = await characters.GetTimelineAsync(project.ProjectID, null);
        // Appearances are the timeline's rows for this character only. The character options come
        // from the same timeline, and each book option reads like 'Book 2: The Title'.
        return new CharacterDetailViewModel
        {
            Project = project,
            Character = character,
            DisplayAge = DisplayAge(character),
            Appearances = timeline.Appearances.Where(x => x.CharacterID == characterId).ToList(),
            AttributeEvents = await characters.ListAttributeEventsByCharacterAsync(characterId),
            KnowledgeItems = await characters.ListKnowledgeByCharacterAsync(characterId),
            InitialRelationships = await characters.ListInitialRelationshipsByCharacterAsync(characterId),
            CurrentRelationships = relationships.Select(relationship =>
            {
                // Events of this relationship keep the order the repository gave, so LastOrDefault
                // picks the latest and gives null when there are none; for example, events Met,
                // Allies, Rivals give Rivals as the latest.
                var events = relationshipEvents.Where(x => x.CharacterRelationshipID == relationship.CharacterRelationshipID).ToList();
                return new CurrentRelationshipViewModel { Relationship = relationship, Events = events, LatestEvent = events.LastOrDefault() };
            }).ToList(),
            RelationshipEvents = relationshipEvents,
            NewInitialRelationship = new InitialRelationshipEditViewModel
            {
                ProjectID = project.ProjectID,
                CharacterID = characterId,
                ReturnCharacterID = characterId
            },
            CharacterOptions = ChapterService.ToSelectList(timeline.Characters, x => x.CharacterID, x => x.CharacterName),
            RelationshipTypeOptions = ChapterService.ToSelectList(lookups.RelationshipTypes, x => x.RelationshipTypeID, x => x.TypeName),
            RelationshipStateOptions = ChapterService.ToSelectList(lookups.RelationshipStates, x => x.RelationshipStateID, x => x.StateName),
            BookOptions = ChapterService.ToSelectList(await books.ListByProjectAsync(project.ProjectID), x => x.BookID, x => $"Book {x.BookNumber}: {x.BookTitle}")
        };
    }

    /// <summary>
    /// Only CharacterName is trimmed, so it must not be null; the other text fields are saved as
    /// given.
    /// </summary>
    public Task<int> SaveCharacterAsync(CharacterEditViewModel model) => characters.SaveCharacterAsync(new Character
    {
        CharacterID = model.CharacterID,
        ProjectID = model.ProjectID,
        CharacterName = model.CharacterName.Trim(),
        ShortName = model.ShortName,
        Sex = model.Sex,
        BirthDate = model.BirthDate,
        AgeAtSeriesStart = model.AgeAtSeriesStart,
        Height = model.Height,
        EyeColour = model.EyeColour,
        CharacterImportance = model.CharacterImportance,
        ShowInQuickAddBar = model.ShowInQuickAddBar,
        DefaultDescription = model.DefaultDescription
    });

    public Task ArchiveCharacterAsync(int characterId) => characters.ArchiveCharacterAsync(characterId);

    public Task ArchiveRelationshipAsync(int characterRelationshipId) => characters.ArchiveRelationshipAsync(characterRelationshipId);

    /// <summary>
    /// A new starting state for a pair that already has a relationship of that type (one a scene
    /// event created, say) is saved on that relationship.
    /// </summary>
    public async Task<int> SaveInitialRelationshipAsync(InitialRelationshipEditViewModel model) => await characters.SaveRelationshipAsync(new CharacterRelationship
    {
        CharacterRelationshipID = model.CharacterRelationshipID != 0
            ? model.CharacterRelationshipID
            : (await FindRelationshipAsync(model.CharacterID, model.RelatedCharacterID, model.RelationshipTypeID))?.CharacterRelationshipID ?? 0,
        ProjectID = model.ProjectID,
        CharacterAID = model.CharacterID,
        CharacterBID = model.RelatedCharacterID,
        RelationshipTypeID = model.RelationshipTypeID,
        IsKnownToReader = true,
        Notes = model.Notes,
        IsInitialRelationship = true,
        InitialBookID = model.InitialBookID,
        ReaderInitiallyKnows = model.ReaderInitiallyKnows,
        InitialRelationshipStateID = model.InitialRelationshipStateID,
        InitialIntensity = model.InitialIntensity,
        IsReciprocal = model.IsReciprocal
    });

    /// <summary>
    /// Adds one character to a scene, first creating the character when only a name was given, and
    /// returns the repository's result for the new scene row.
    /// </summary>
    public async Task<int> AddSceneCharacterAsync(SceneCharacterCreateViewModel model)
    {
        // A CharacterID of null or 0 means no existing character was picked. A new character is
        // then created in the posted project from NewCharacterName.
        int characterId = model.CharacterID ?? 0;
        if (characterId == 0)
        {
            // The project comes from ProjectID, else ReturnProjectID; with neither, or with a
            // blank name, nothing is saved and an InvalidOperationException is thrown.
            if ((model.ProjectID ?? model.ReturnProjectID) is not int projectId || string.IsNullOrWhiteSpace(model.NewCharacterName))
                throw new InvalidOperationException("Choose a character or enter a new character name.");

            // The new character gets only its project and the trimmed name; the repository's
            // result becomes the ID the scene row points to.
            characterId = await characters.SaveCharacterAsync(new Character
            {
                ProjectID = projectId,
                CharacterName = model.NewCharacterName.Trim()
            });
        }
        else if ((await characters.ListSceneCharactersAsync(model.SceneID)).Any(x => x.CharacterID == characterId))
        {
            // Only a picked character can already be in the scene, so a freshly created one skips
            // this check; duplicates are found by listing the scene's characters.
            throw new InvalidOperationException("That character is already in this scene.");
        }

        // Every appearance field is copied from the form; SceneCharacterID is not set here, unlike
        // in UpdateSceneCharacterAsync, which passes the posted one.
        return await characters.SaveSceneCharacterAsync(new SceneCharacter
        {
            SceneID = model.SceneID,
            CharacterID = characterId,
            RoleInSceneTypeID = model.RoleInSceneTypeID,
            PresenceTypeID = model.PresenceTypeID,
            LocationID = model.LocationID,
            EntryLocationID = model.EntryLocationID,
            ExitLocationID = model.ExitLocationID,
            AppearanceNotes = model.AppearanceNotes,
            OutfitDescription = model.OutfitDescription,
            PhysicalCondition = model.PhysicalCondition,
            EmotionalState = model.EmotionalState,
            KnowledgeNotes = model.KnowledgeNotes
        });
    }

    /// <summary>
    /// Writes through the same repository call as an add, with the posted SceneCharacterID and no
    /// duplicate check, so it can also change which character the row refers to.
    /// </summary>
    public Task<int> UpdateSceneCharacterAsync(SceneCharacterEditViewModel model) => characters.SaveSceneCharacterAsync(new SceneCharacter
    {
        SceneCharacterID = model.SceneCharacterID,
        SceneID = model.SceneID,
        CharacterID = model.CharacterID,
        RoleInSceneTypeID = model.RoleInSceneTypeID,
        PresenceTypeID = model.PresenceTypeID,
        LocationID = model.LocationID,
        EntryLocationID = model.EntryLocationID,
        ExitLocationID = model.ExitLocationID,
        AppearanceNotes = model.AppearanceNotes,
        OutfitDescription = model.OutfitDescription,
        PhysicalCondition = model.PhysicalCondition,
        EmotionalState = model.EmotionalState,
        KnowledgeNotes = model.KnowledgeNotes
    });

    public Task DeleteSceneCharacterAsync(int sceneCharacterId) => characters.DeleteSceneCharacterAsync(sceneCharacterId);

    /// <summary>
    /// Records one attribute change for a character, tied to the scene where it happens.
    /// </summary>
    public Task<int> AddAttributeEventAsync(CharacterAttributeEventCreateViewModel model) => characters.SaveAttributeEventAsync(new CharacterAttributeEvent
    {
        CharacterID = model.CharacterID,
        CharacterAttributeTypeID = model.CharacterAttributeTypeID,
        SceneID = model.SceneID,
        AttributeValue = model.AttributeValue,
        Description = model.Description
    });

    /// <summary>
    /// Copies the asset, thread, scene and state IDs and the description into a new knowledge item.
    /// </summary>
    public Task<int> AddKnowledgeAsync(CharacterKnowledgeCreateViewModel model) => characters.SaveKnowledgeAsync(new CharacterKnowledgeItem
    {
        CharacterID = model.CharacterID,
        StoryAssetID = model.StoryAssetID,
        PlotThreadID = model.PlotThreadID,
        SceneID = model.SceneID,
        KnowledgeStateID = model.KnowledgeStateID,
        Description = model.Description
    });

    public Task DeleteKnowledgeAsync(int characterKnowledgeId) => characters.DeleteKnowledgeAsync(characterKnowledgeId);

    /// <summary>
    /// The relationship is resolved before the event is saved, because the event needs its ID; the
    /// repository's result for the event is returned.
    /// </summary>
    public async Task<int> AddRelationshipEventAsync(RelationshipEventCreateViewModel model)
    {
        // Without an existing relationship, the pair's relationship of the given type is used, or a
        // new one is created in character A's project.
        int relationshipId = model.CharacterRelationshipID ?? 0;
        if (relationshipId == 0)
        {
            // Once no relationship ID was given, character A, character B and a type are all
            // required; if any is missing, the method throws before anything is saved.
            if (model.CharacterAID is not int characterAId || model.CharacterBID is not int characterBId || model.RelationshipTypeID is not int typeId)
                throw new InvalidOperationException("Choose a relationship, or two characters and a relationship type.");

            // The right side of ?? runs only when no match is found, so an existing relationship
            // is reused, and at most one new one, with reader and reciprocity flags set, is
            // created per call.
            relationshipId = (await FindRelationshipAsync(characterAId, characterBId, typeId))?.CharacterRelationshipID
                ?? await characters.SaveRelationshipAsync(new CharacterRelationship
                {
                    ProjectID = (await characters.GetCharacterAsync(characterAId))?.ProjectID ?? 0,
                    CharacterAID = characterAId,
                    CharacterBID = characterBId,
                    RelationshipTypeID = typeId,
                    IsKnownToReader = true,
                    ReaderInitiallyKnows = true,
                    IsReciprocal = true
                });
        }

        return await characters.SaveRelationshipEventAsync(new RelationshipEvent
        {
            CharacterRelationshipID = relationshipId,
            SceneID = model.SceneID,
            RelationshipStateID = model.RelationshipStateID,
            Intensity = model.Intensity,
            IsKnownToOtherCharacter = model.IsKnownToOtherCharacter,
            Description = model.Description
        });
    }

    public Task DeleteRelationshipEventAsync(int relationshipEventId) => characters.DeleteRelationshipEventAsync(relationshipEventId);

    /// <summary>
    /// Whole years from the birth date to the scene's start; without a scene, the age at series
    /// start, else the birth date itself.
    /// </summary>
    public string DisplayAge(Character character, DateTime? sceneStartDateTime = null)
    {
        // Both dates are needed for an exact age. Example: someone born in mid-June, with a scene
        // in March twenty calendar years later, gives years 20; the twentieth birthday falls after
        // the scene, so 19 is shown.
        if (character.BirthDate is DateTime birthDate && sceneStartDateTime is DateTime sceneStart)
        {
            int years = sceneStart.Year - birthDate.Year;
            // AddYears moves the birth date to its anniversary in the scene's year; a scene before
            // that anniversary has not reached the next year of age.
            return (sceneStart < birthDate.AddYears(years) ? years - 1 : years).ToString();
        }

        // A stored age wins over a bare birth date when there is no scene date.
        if (character.AgeAtSeriesStart is int age)
        {
            return $"{age} at series start";
        }

        // The birth date is written as day, full month name and four-digit year, in the current
        // culture.
        return character.BirthDate is DateTime born ? $"Born {born:d MMMM yyyy}" : "Unknown";
    }

    /// <summary>
    /// The active relationship of the given type between the two characters, in either order.
    /// </summary>
    private async Task<CharacterRelationship?> FindRelationshipAsync(int characterAId, int characterBId, int relationshipTypeId) =>
        (await characters.ListRelationshipsByCharacterAsync(characterAId)).FirstOrDefault(x =>
            x.RelationshipTypeID == relationshipTypeId
            && ((x.CharacterAID == characterAId && x.CharacterBID == characterBId) || (x.CharacterAID == characterBId && x.CharacterBID == characterAId)));
}
