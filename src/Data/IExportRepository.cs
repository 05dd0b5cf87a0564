/*
 * Declares builders that each return an ExportPacket. The scope differs by method: a whole
 * project, one character, one scene or chapter, or a project search query.
 */
using System.Threading.Tasks;
using PlotLine.Models;

namespace PlotLine.Data;

public interface IExportRepository
{
    Task<ExportPacket> GetStoryBibleAsync(int projectId);
    Task<ExportPacket> GetNarrativeTimelineAsync(int projectId);
    Task<ExportPacket> GetCharacterReferenceAsync(int characterId);
    Task<ExportPacket> GetSceneBriefAsync(int sceneId);
    Task<ExportPacket> GetChapterBriefAsync(int chapterId);
    /// <summary>
    /// The writer session brief is keyed by a scene id, like the scene brief.
    /// </summary>
    Task<ExportPacket> GetWriterSessionBriefAsync(int sceneId);
    Task<ExportPacket> GetResearchPackAsync(int projectId);
    Task<ExportPacket> GetSearchResultsAsync(int projectId, string query);
}
