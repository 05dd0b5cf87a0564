/*
 * Declares async operations behind the plot screens: view models for plot lines and threads,
 * saving and archiving both, and adding or deleting thread events.
 */
using PlotLine.ViewModels;

namespace PlotLine.Services;

public interface IPlotService
{
    Task<PlotLineListViewModel> GetPlotLinesAsync(int projectId);
    Task<PlotLineEditViewModel> GetCreatePlotLineAsync(int projectId);
    Task<PlotLineEditViewModel?> GetEditPlotLineAsync(int plotLineId);
    Task<int> SavePlotLineAsync(PlotLineEditViewModel model);
    Task ArchivePlotLineAsync(int plotLineId);

    Task<PlotThreadListViewModel> GetPlotThreadsAsync(int projectId);
    /// <summary>
    /// The create model for a thread can start from an optional plot line id.
    /// </summary>
    Task<PlotThreadEditViewModel> GetCreatePlotThreadAsync(int projectId, int? plotLineId);
    Task<PlotThreadEditViewModel?> GetEditPlotThreadAsync(int plotThreadId);
    Task<int> SavePlotThreadAsync(PlotThreadEditViewModel model);
    Task ArchivePlotThreadAsync(int plotThreadId);

    Task<int> AddThreadEventAsync(ThreadEventCreateViewModel model);
    Task DeleteThreadEventAsync(int threadEventId);
}
