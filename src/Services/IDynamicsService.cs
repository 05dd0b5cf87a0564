/*
 * Declares async builders for character arc, relationship evolution, knowledge timeline and story
 * dynamics view models, plus one continuity check run scoped by project and an optional book or
 * scene.
 */
using PlotLine.ViewModels;

namespace PlotLine.Services;

public interface IDynamicsService
{
    Task<CharacterArcViewModel> GetCharacterArcAsync(int characterId);
    Task<RelationshipEvolutionViewModel> GetRelationshipEvolutionAsync(int characterRelationshipId);
    Task<KnowledgeTimelineViewModel> GetKnowledgeTimelineAsync(int characterId);
    Task<StoryDynamicsViewModel> GetStoryDynamicsAsync(int projectId);
    Task RunContinuityChecksAsync(int projectId, int? bookId, int? sceneId);
}
