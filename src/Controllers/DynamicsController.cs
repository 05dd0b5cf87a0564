/*
 * Gives each story-dynamics page a view model from IDynamicsService, keyed by a project, character
 * or relationship id. RunChecks is the only write: it runs continuity checks for the whole
 * project, then redirects back to Story, so the refreshed results appear on an ordinary GET.
 */
using Microsoft.AspNetCore.Mvc;
using PlotLine.Services;

namespace PlotLine.Controllers;

/// <summary>
/// Every lookup that returns null is answered with 404 rather than an empty view.
/// </summary>
public sealed class DynamicsController(IDynamicsService dynamics) : Controller
{
    public async Task<IActionResult> Story(int projectId)
    {
        var model = await dynamics.GetStoryDynamicsAsync(projectId);
        return model is null ? NotFound() : View(model);
    }

    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> RunChecks(int projectId)
    {
        // Both trailing arguments are passed as null, so the checks are requested with only the
        // project id.
        await dynamics.RunContinuityChecksAsync(projectId, null, null);
        return RedirectToAction(nameof(Story), new { projectId });
    }

    public async Task<IActionResult> CharacterArc(int characterId)
    {
        var model = await dynamics.GetCharacterArcAsync(characterId);
        return model is null ? NotFound() : View(model);
    }

    public async Task<IActionResult> RelationshipEvolution(int characterRelationshipId)
    {
        var model = await dynamics.GetRelationshipEvolutionAsync(characterRelationshipId);
        return model is null ? NotFound() : View(model);
    }

    public async Task<IActionResult> KnowledgeTimeline(int characterId)
    {
        var model = await dynamics.GetKnowledgeTimelineAsync(characterId);
        return model is null ? NotFound() : View(model);
    }
}
