/*
 * Declares listing, archiving, restoring and permanent deletion of items, each addressed by an
 * entity-type string and an id.
 */
using PlotLine.Models;
using PlotLine.ViewModels;

namespace PlotLine.Services;

public interface IArchiveService
{
    Task<ArchivedItemsViewModel> GetArchivedItemsAsync(int? projectId, string? entityType);
    Task ArchiveAsync(string entityType, int entityId, string? reason);
    Task RestoreAsync(string entityType, int entityId);
    /// <summary>
    /// Permanent deletion takes a confirmation text and returns a result object.
    /// </summary>
    Task<ArchiveDeleteResult> DeleteForeverAsync(string entityType, int entityId, string? confirmationText);
}
