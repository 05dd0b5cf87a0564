/*
 * Declares async data access for plot lines, plot threads, thread events, their lookup data and
 * the scene options of a project. Records are listed by project, plot line, plot thread or scene,
 * fetched singly by id, and saved. Plot lines and threads are removed by archiving, while thread
 * events are deleted.
 */
using PlotLine.Models;

namespace PlotLine.Data;

public interface IPlotRepository
{
    Task<PlotLookupData> GetLookupsAsync();
    Task<IReadOnlyList<PlotLineItem>> ListPlotLinesAsync(int projectId);
    /// <summary>
    /// The nullable result means a caller must handle an id that matches no plot line.
    /// </summary>
    Task<PlotLineItem?> GetPlotLineAsync(int plotLineId);
    Task<int> SavePlotLineAsync(PlotLineItem plotLine);
    Task ArchivePlotLineAsync(int plotLineId);

    Task<IReadOnlyList<PlotThread>> ListPlotThreadsByProjectAsync(int projectId);
    Task<IReadOnlyList<PlotThread>> ListPlotThreadsByPlotLineAsync(int plotLineId);
    Task<PlotThread?> GetPlotThreadAsync(int plotThreadId);
    Task<int> SavePlotThreadAsync(PlotThread plotThread);
    Task ArchivePlotThreadAsync(int plotThreadId);

    Task<IReadOnlyList<ThreadEvent>> ListThreadEventsBySceneAsync(int sceneId);
    Task<IReadOnlyList<ThreadEvent>> ListThreadEventsByPlotThreadAsync(int plotThreadId);
    Task<int> SaveThreadEventAsync(ThreadEvent threadEvent);
    Task DeleteThreadEventAsync(int threadEventId);

    Task<IReadOnlyList<SceneOption>> ListSceneOptionsAsync(int projectId);
}
