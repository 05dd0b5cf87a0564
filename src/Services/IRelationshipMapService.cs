/*
 * Declares one async query that builds a relationship map for a project, optionally scoped by
 * book, chapter, scene or focus character, with a flag for the full network.
 */
using PlotLine.ViewModels;

namespace PlotLine.Services;

public interface IRelationshipMapService
{
    Task<RelationshipMapViewModel> GetAsync(
        int projectId,
        int? bookId,
        int? chapterId,
        int? sceneId,
        int? focusCharacterId,
        bool showFullNetwork);
}
