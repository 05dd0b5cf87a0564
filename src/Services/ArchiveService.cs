/*
 * Builds the archived-items page and passes archive, restore and permanent-delete requests
 * straight to the archive repository. Before the listing is loaded, the page's entity-type filter
 * is checked against a fixed table of known types. That same table also supplies the type
 * dropdown. The project dropdown marks archived projects with a suffix.
 */
using Microsoft.AspNetCore.Mvc.Rendering;
using PlotLine.Data;
using PlotLine.Models;
using PlotLine.ViewModels;

namespace PlotLine.Services;

public sealed class ArchiveService(IArchiveRepository archives) : IArchiveService
{
    /// <summary>
    /// Key is the value the filter and repository use, and Label is the dropdown text. The table's
    /// order is the order shown in the dropdown.
    /// </summary>
    private static readonly (string Key, string Label)[] EntityTypes =
    [
        ("Project", "Projects"), ("Book", "Books"), ("Chapter", "Chapters"), ("Scene", "Scenes"),
        ("PlotLine", "Plot Lines"), ("PlotThread", "Plot Threads"), ("StoryAsset", "Story Assets"),
        ("Character", "Characters"), ("Location", "Locations"), ("Scenario", "Scenarios"), ("Relationship", "Relationships")
    ];

    public async Task<ArchivedItemsViewModel> GetArchivedItemsAsync(int? projectId, string? entityType)
    {
        // Matching is exact and case-sensitive, so "Books" (a label) or "scene" becomes null. Null
        // is what the repository receives when no valid type was given.
        var normalisedType = EntityTypes.Any(x => x.Key == entityType) ? entityType : null;
        var projects = await archives.ListProjectFiltersAsync();

        return new ArchivedItemsViewModel
        {
            ProjectID = projectId,
            EntityType = normalisedType,
            ProjectOptions = projects.Select(project => new SelectListItem(
                project.IsArchived ? $"{project.ProjectName} (Archived)" : project.ProjectName,
                project.ProjectID.ToString(),
                project.ProjectID == projectId)).ToList(),
            EntityTypeOptions = EntityTypes.Select(type => new SelectListItem(type.Label, type.Key, type.Key == normalisedType)).ToList(),
            Items = await archives.ListAsync(projectId, normalisedType),
        };
    }

    /// <summary>
    /// These pass-throughs do not check entityType against EntityTypes. Any string reaches the
    /// repository as is.
    /// </summary>
    public Task ArchiveAsync(string entityType, int entityId, string? reason) => archives.ArchiveAsync(entityType, entityId, reason);
    public Task RestoreAsync(string entityType, int entityId) => archives.RestoreAsync(entityType, entityId);
    public Task<ArchiveDeleteResult> DeleteForeverAsync(string entityType, int entityId, string confirmationText)
        => archives.DeleteForeverAsync(entityType, entityId, confirmationText);
}
