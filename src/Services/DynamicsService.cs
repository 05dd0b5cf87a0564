/*
 * Turns character, relationship and project dynamics data from the dynamics repository into view
 * models, each paired with its owning project. For character- and relationship-based views, the
 * dynamics data is fetched first. Its ProjectID is then used to load the project. The story view
 * checks the project first. Each method returns null when either the subject or its project cannot
 * be found. Continuity checks are forwarded unchanged.
 */
using PlotLine.Data;
using PlotLine.Models;
using PlotLine.ViewModels;

namespace PlotLine.Services;

public sealed class DynamicsService(IProjectRepository projects, IDynamicsRepository dynamics) : IDynamicsService
{
    public async Task<CharacterArcViewModel?> GetCharacterArcAsync(int characterId)
    {
        var data = await dynamics.GetCharacterArcAsync(characterId);

        // Null here means the character was not found. The caller then gets null rather than a
        // partial view.
        if (data.Character is null)
        {
            return null;
        }

        // The project comes from the character's own ProjectID. If that project is missing, the
        // result is null even though the character exists.
        var project = await projects.GetAsync(data.Character.ProjectID);

        return project is null
            ? null
            : new CharacterArcViewModel
            {
                Project = project,
                Character = data.Character,
                ArcPoints = data.ArcPoints,
                RelationshipEvents = data.RelationshipEvents,
                KnowledgeEvents = data.KnowledgeItems,
                Issues = data.Issues,
            };
    }

    public async Task<RelationshipEvolutionViewModel?> GetRelationshipEvolutionAsync(int characterRelationshipId)
    {
        var data = await dynamics.GetRelationshipEvolutionAsync(characterRelationshipId);

        if (data.Relationship is null)
        {
            return null;
        }

        // As with character arcs, a missing owning project also yields null.
        var project = await projects.GetAsync(data.Relationship.ProjectID);

        return project is null
            ? null
            : new RelationshipEvolutionViewModel
            {
                Project = project,
                Relationship = data.Relationship,
                Events = data.Points,
                Issues = data.Issues,
            };
    }

    public async Task<KnowledgeTimelineViewModel?> GetKnowledgeTimelineAsync(int characterId)
    {
        var data = await dynamics.GetKnowledgeTimelineAsync(characterId);

        if (data.Character is null)
        {
            return null;
        }

        // The knowledge timeline follows the same two-step null handling as the character arc.
        var project = await projects.GetAsync(data.Character.ProjectID);

        return project is null
            ? null
            : new KnowledgeTimelineViewModel
            {
                Project = project,
                Character = data.Character,
                KnowledgeEvents = data.KnowledgeItems,
                Issues = data.Issues,
            };
    }

    /// <summary>
    /// The order is reversed here: the project is checked first. An unknown projectId therefore
    /// never reaches the dynamics repository.
    /// </summary>
    public async Task<StoryDynamicsViewModel?> GetStoryDynamicsAsync(int projectId)
    {
        var project = await projects.GetAsync(projectId);
        if (project is null)
        {
            return null;
        }

        var data = await dynamics.GetStoryDynamicsAsync(projectId);
        return new StoryDynamicsViewModel
        {
            Project = project,
            Pairings = data.Summaries,
            Issues = data.Issues,
        };
    }

    /// <summary>
    /// bookId and sceneId are forwarded as given, including null.
    /// </summary>
    public Task RunContinuityChecksAsync(int projectId, int? bookId, int? sceneId)
        => dynamics.RunContinuityChecksAsync(projectId, bookId, sceneId);
}
