/*
 * Lists, archives, restores and permanently deletes items through IArchiveService, one action per
 * step. Each post requires an antiforgery token and makes one service call. It then puts a message
 * in TempData and redirects to Index, so refreshing after the redirect does not resend the post,
 * and the message shows on the next request.
 */
using Microsoft.AspNetCore.Mvc;
using PlotLine.Services;

namespace PlotLine.Controllers;

/// <summary>
/// The service comes in through the primary constructor and is used by every action.
/// </summary>
public sealed class ArchivedItemsController(IArchiveService archive) : Controller
{
    public async Task<IActionResult> Index(int? projectId, string? entityType)
        => View(await archive.GetArchivedItemsAsync(projectId, entityType));

    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> Archive(string entityType, int entityId, string? reason)
    {
        // The redirect keeps only entityType, so Index gets no projectId afterward.
        await archive.ArchiveAsync(entityType, entityId, reason);
        TempData["ArchiveMessage"] = "Item archived. It is listed below with its reason.";
        return RedirectToAction(nameof(Index), new { entityType });
    }

    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> Restore(string entityType, int entityId, int? projectId)
    {
        // The redirect keeps projectId, so the list returns to the same project view.
        await archive.RestoreAsync(entityType, entityId);
        TempData["ArchiveMessage"] = "Item restored, with the archived items it belongs to. It is back in its list.";
        return RedirectToAction(nameof(Index), new { projectId });
    }

    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> DeleteForever(string entityType, int entityId, string? confirmationText, int? projectId)
    {
        // The message is whatever the service's result carries, and the same redirect follows
        // either way.
        var result = await archive.DeleteForeverAsync(entityType, entityId, confirmationText);
        TempData["ArchiveMessage"] = result.Message;
        return RedirectToAction(nameof(Index), new { projectId });
    }
}
