/*
 * Turns each export request into a file download. Every action first checks through a repository
 * that the project, character, scene or chapter exists. Only then does it ask IExportService for
 * the export, which comes back as a file name, a content type and text content. Download encodes
 * that text as UTF-8 bytes and returns it under the given name and type, so the service decides
 * all three.
 */
using System.Text;
using Microsoft.AspNetCore.Mvc;
using PlotLine.Data;
using PlotLine.Services;

namespace PlotLine.Controllers;

/// <summary>
/// Each export downloads as a file in the format asked for (html, md or txt; HTML when none is
/// given). An id that names no project, chapter, scene or character gives 404.
/// </summary>
public sealed class ExportController(
    IExportService exports,
    IProjectRepository projects,
    IChapterRepository chapters,
    ISceneRepository scenes,
    ICharacterRepository characters) : Controller
{
    /// <summary>
    /// The conditional evaluates the existence check first, so no export is built when it fails;
    /// the format string is passed to the service as given.
    /// </summary>
    public async Task<IActionResult> StoryBible(int projectId, string format = "html") =>
        await projects.GetAsync(projectId) is null ? NotFound() : Download(await exports.ExportStoryBibleAsync(projectId, format));

    public async Task<IActionResult> NarrativeTimeline(int projectId, string format = "html") =>
        await projects.GetAsync(projectId) is null ? NotFound() : Download(await exports.ExportNarrativeTimelineAsync(projectId, format));

    public async Task<IActionResult> ResearchPack(int projectId, string format = "html") =>
        await projects.GetAsync(projectId) is null ? NotFound() : Download(await exports.ExportResearchPackAsync(projectId, format));

    /// <summary>
    /// An empty query is the default and is passed on as it is; what it matches is up to the export
    /// service.
    /// </summary>
    public async Task<IActionResult> SearchResults(int projectId, string query = "", string format = "html") =>
        await projects.GetAsync(projectId) is null ? NotFound() : Download(await exports.ExportSearchResultsAsync(projectId, query, format));

    public async Task<IActionResult> CharacterReference(int characterId, string format = "html") =>
        await characters.GetCharacterAsync(characterId) is null ? NotFound() : Download(await exports.ExportCharacterReferenceAsync(characterId, format));

    public async Task<IActionResult> SceneBrief(int sceneId, string format = "html") =>
        await scenes.GetAsync(sceneId) is null ? NotFound() : Download(await exports.ExportSceneBriefAsync(sceneId, format));

    public async Task<IActionResult> WriterSessionBrief(int sceneId, string format = "html") =>
        await scenes.GetAsync(sceneId) is null ? NotFound() : Download(await exports.ExportWriterSessionBriefAsync(sceneId, format));

    public async Task<IActionResult> ChapterBrief(int chapterId, string format = "html") =>
        await chapters.GetAsync(chapterId) is null ? NotFound() : Download(await exports.ExportChapterBriefAsync(chapterId, format));

    /// <summary>
    /// Passing the file name to File makes the response a download under that name instead of
    /// inline content.
    /// </summary>
    private FileContentResult Download((string FileName, string ContentType, string Content) export) =>
        File(Encoding.UTF8.GetBytes(export.Content), export.ContentType, export.FileName);
}
