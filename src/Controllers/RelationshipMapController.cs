/*
 * Shows a project's relationship map by passing the optional book, chapter, scene and focus
 * character filters straight to IRelationshipMapService, with 404 on a null model. showFullNetwork
 * is false when the request omits it.
 */
using Microsoft.AspNetCore.Mvc;
using PlotLine.Services;

namespace PlotLine.Controllers;

public sealed class RelationshipMapController(IRelationshipMapService relationshipMap) : Controller
{
    public async Task<IActionResult> Index(
        int projectId,
        int? bookId,
        int? chapterId,
        int? sceneId,
        int? focusCharacterId,
        bool showFullNetwork = false)
    {
        var model = await relationshipMap.GetAsync(projectId, bookId, chapterId, sceneId, focusCharacterId, showFullNetwork);
        return model is null ? NotFound() : View(model);
    }
}
