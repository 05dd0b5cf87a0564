/*
 * Declares archive operations that name their target by an entity type string plus an integer id.
 * They cover listing archived items, listing projects for filtering, archiving with a reason,
 * restoring, and permanent deletion.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using PlotLine.Models;

namespace PlotLine.Data;

public interface IArchiveRepository
{
    Task<IReadOnlyList<ArchivedItem>> ListAsync(int? projectId, string entityType);
    Task<IReadOnlyList<Project>> ListProjectFiltersAsync();
    Task ArchiveAsync(string entityType, int entityId, string reason);
    Task RestoreAsync(string entityType, int entityId);
    /// <summary>
    /// Permanent deletion needs a confirmation text and reports its outcome as an
    /// ArchiveDeleteResult instead of a bare Task.
    /// </summary>
    Task<ArchiveDeleteResult> DeleteForeverAsync(string entityType, int entityId, string confirmationText);
}
