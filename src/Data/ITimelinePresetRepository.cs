/*
 * Declares async listing by project and optional book, fetching, saving and archiving of timeline
 * view presets.
 */
using PlotLine.Models;

namespace PlotLine.Data;

public interface ITimelinePresetRepository
{
    Task<IReadOnlyList<TimelineViewPreset>> ListAsync(int projectId, int? bookId);
    Task<TimelineViewPreset?> GetAsync(int timelineViewPresetId);
    Task<int> SaveAsync(TimelineViewPreset preset);
    Task ArchiveAsync(int timelineViewPresetId);
}
