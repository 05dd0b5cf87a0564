/*
 * Builds the view models for listing, creating and editing a project's plot lines and plot
 * threads, and maps submitted edit models back to repository entities for saving. Each get method
 * loads the project first and returns null when it or the requested record is missing, so callers
 * can treat null as not found. The create and edit paths share one lookup load, which feeds both
 * the defaults and the drop-down lists filled by the private populate helpers. Saving, archiving
 * and deleting hand off directly to the plot repository. AddThreadEventAsync can create a new
 * thread when none is chosen, then records the event against it.
 */
using PlotLine.Data;
using PlotLine.Models;
using PlotLine.ViewModels;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace PlotLine.Services;

public sealed class PlotService : IPlotService {
    private readonly IProjectRepository projects;
    private readonly IBookRepository books;
    private readonly IPlotRepository plots;

    public PlotService(IProjectRepository projects, IBookRepository books, IPlotRepository plots) {
        this.projects = projects;
        this.books = books;
        this.plots = plots;
    }

    public async Task<PlotLineListViewModel?> GetPlotLinesAsync(int projectId) {
        var project = await projects.GetAsync(projectId);
        return project == null ? null : new PlotLineListViewModel { Project = project, PlotLines = await plots.ListPlotLinesAsync(projectId) };
    }

    /// <summary>
    /// The new line is placed after the existing ones in steps of ten: with 3 lines already
    /// present, SortOrder is 40. The type defaults to the lookup named "Side Plot", else the first
    /// type; First throws InvalidOperationException if there are no plot line types at all.
    /// </summary>
    public async Task<PlotLineEditViewModel?> GetCreatePlotLineAsync(int projectId) {
        var project = await projects.GetAsync(projectId);
        if (project == null) return null;
        var lookupData = await plots.GetLookupsAsync();
        var plotLines = await plots.ListPlotLinesAsync(projectId);
        // The existing lines of the project are passed on as parent candidates, and a new line has
        // no ID to exclude.
        return await PopulatePlotLineListsAsync(new PlotLineEditViewModel {
            ProjectID = projectId,
            Project = project,
            SortOrder = (plotLines.Count + 1) * 10,
            Colour = "#2f6f63",
            IsVisibleOnTimeline = true,
            PlotLineTypeID = lookupData.PlotLineTypes.FirstOrDefault(x => x.TypeName == "Side Plot")?.PlotLineTypeID ?? lookupData.PlotLineTypes.First().PlotLineTypeID
        }, lookupData, plotLines);
    }

    /// <summary>
    /// Returns null both for an unknown plot line and for one whose project can no longer be
    /// loaded.
    /// </summary>
    public async Task<PlotLineEditViewModel?> GetEditPlotLineAsync(int plotLineId) {
        var plotLine = await plots.GetPlotLineAsync(plotLineId);
        if (plotLine == null) return null;
        var project = await projects.GetAsync(plotLine.ProjectID);
        if (project == null) return null;
        var lookupData = await plots.GetLookupsAsync();
        var plotLines = await plots.ListPlotLinesAsync(plotLine.ProjectID);
        return await PopulatePlotLineListsAsync(new PlotLineEditViewModel {
            PlotLineID = plotLine.PlotLineID,
            ProjectID = plotLine.ProjectID,
            BookID = plotLine.BookID,
            PlotLineName = plotLine.PlotLineName,
            PlotLineTypeID = plotLine.PlotLineTypeID,
            Description = plotLine.Description,
            ParentPlotLineID = plotLine.ParentPlotLineID,
            SortOrder = plotLine.SortOrder,
            Colour = plotLine.Colour,
            IsMainPlot = plotLine.IsMainPlot,
            IsVisibleOnTimeline = plotLine.IsVisibleOnTimeline,
            Project = project
        }, lookupData, plotLines.Where(x => x.PlotLineID != plotLine.PlotLineID));
    }

    public Task<int> SavePlotLineAsync(PlotLineEditViewModel model) => plots.SavePlotLineAsync(new PlotLineItem {
        PlotLineID = model.PlotLineID,
        ProjectID = model.ProjectID,
        BookID = model.BookID,
        PlotLineName = model.PlotLineName,
        PlotLineTypeID = model.PlotLineTypeID,
        Description = model.Description,
        ParentPlotLineID = model.ParentPlotLineID,
        SortOrder = model.SortOrder,
        Colour = string.IsNullOrWhiteSpace(model.Colour) ? "#2f6f63" : model.Colour,
        IsMainPlot = model.IsMainPlot,
        IsVisibleOnTimeline = model.IsVisibleOnTimeline
    });

    public Task ArchivePlotLineAsync(int plotLineId) => plots.ArchivePlotLineAsync(plotLineId);

    public async Task<PlotThreadListViewModel?> GetPlotThreadsAsync(int projectId) {
        var project = await projects.GetAsync(projectId);
        return project == null ? null : new PlotThreadListViewModel { Project = project, PlotThreads = await plots.ListPlotThreadsByProjectAsync(projectId) };
    }

    /// <summary>
    /// When plotLineId is null the selection is 0, which matches no plot line. Type and status
    /// prefer the lookups named "Question" and "Planned", each falling back to the first entry, and
    /// importance starts at 5.
    /// </summary>
    public async Task<PlotThreadEditViewModel?> GetCreatePlotThreadAsync(int projectId, int? plotLineId) {
        var project = await projects.GetAsync(projectId);
        if (project == null) return null;
        var lookupData = await plots.GetLookupsAsync();
        var questionTypeId = lookupData.ThreadTypes.FirstOrDefault(x => x.TypeName == "Question")?.ThreadTypeID ?? lookupData.ThreadTypes.First().ThreadTypeID;
        var plannedStatusId = lookupData.ThreadStatuses.FirstOrDefault(x => x.StatusName == "Planned")?.ThreadStatusID ?? lookupData.ThreadStatuses.First().ThreadStatusID;
        return await PopulatePlotThreadListsAsync(new PlotThreadEditViewModel {
            ProjectID = projectId,
            Project = project,
            PlotLineID = plotLineId ?? 0,
            ThreadTypeID = questionTypeId,
            ThreadStatusID = plannedStatusId,
            Importance = 5
        }, lookupData);
    }

    /// <summary>
    /// The project comes from the thread's own ProjectID, so the drop-down lists cover that
    /// project's lines and scenes.
    /// </summary>
    public async Task<PlotThreadEditViewModel?> GetEditPlotThreadAsync(int plotThreadId) {
        var plotThread = await plots.GetPlotThreadAsync(plotThreadId);
        if (plotThread == null) return null;
        var project = await projects.GetAsync(plotThread.ProjectID);
        if (project == null) return null;
        var lookupData = await plots.GetLookupsAsync();
        return await PopulatePlotThreadListsAsync(new PlotThreadEditViewModel {
            PlotThreadID = plotThread.PlotThreadID,
            ProjectID = plotThread.ProjectID,
            PlotLineID = plotThread.PlotLineID,
            ThreadTitle = plotThread.ThreadTitle,
            ThreadTypeID = plotThread.ThreadTypeID,
            ThreadStatusID = plotThread.ThreadStatusID,
            Importance = plotThread.Importance,
            Summary = plotThread.Summary,
            IntroducedSceneID = plotThread.IntroducedSceneID,
            PlannedResolutionSceneID = plotThread.PlannedResolutionSceneID,
            ActualResolutionSceneID = plotThread.ActualResolutionSceneID,
            Project = project
        }, lookupData);
    }

    /// <summary>
    /// The entity receives PlotLineID but not ProjectID; the thread is tied to its project only
    /// through the chosen plot line.
    /// </summary>
    public Task<int> SavePlotThreadAsync(PlotThreadEditViewModel model) => plots.SavePlotThreadAsync(new PlotThread {
        PlotThreadID = model.PlotThreadID,
        PlotLineID = model.PlotLineID,
        ThreadTitle = model.ThreadTitle,
        ThreadTypeID = model.ThreadTypeID,
        ThreadStatusID = model.ThreadStatusID,
        Importance = model.Importance,
        Summary = model.Summary,
        IntroducedSceneID = model.IntroducedSceneID,
        PlannedResolutionSceneID = model.PlannedResolutionSceneID,
        ActualResolutionSceneID = model.ActualResolutionSceneID
    });

    public Task ArchivePlotThreadAsync(int plotThreadId) => plots.ArchivePlotThreadAsync(plotThreadId);

    /// <summary>
    /// A missing or zero PlotThreadID means a new thread is created first. An EventTypeID that
    /// matches no lookup falls back to the first event type, and a blank title becomes that type's
    /// name.
    /// </summary>
    public async Task<int> AddThreadEventAsync(ThreadEventCreateViewModel model) {
        var plotThreadId = model.PlotThreadID ?? 0;
        var lookupData = await plots.GetLookupsAsync();
        var eventType = lookupData.ThreadEventTypes.FirstOrDefault(x => x.ThreadEventTypeID == model.EventTypeID) ?? lookupData.ThreadEventTypes.First();
        var title = string.IsNullOrWhiteSpace(model.EventTitle) ? eventType.TypeName : model.EventTitle.Trim();
        // The plot line check runs before anything is saved, so a rejected request writes neither
        // a thread nor an event.
        if (plotThreadId == 0) {
            if (!model.PlotLineID.HasValue) throw new InvalidOperationException("Choose a plot line or an existing plot thread.");
            // Unlike GetCreatePlotThreadAsync there is no fallback here: First throws
            // InvalidOperationException when no status is named "Planned".
            var plannedStatusId = lookupData.ThreadStatuses.First(x => x.StatusName == "Planned").ThreadStatusID;
            // An explicit NewThreadTypeID wins; otherwise the type is derived from the event type,
            // so "Clue Planted" yields the "Clue" thread type.
            var threadTypeId = model.NewThreadTypeID ?? GetDefaultThreadTypeId(lookupData, eventType.TypeName);
            // A blank new thread title reuses the event title, which may itself already be the
            // event type's name.
            var threadTitle = string.IsNullOrWhiteSpace(model.NewThreadTitle) ? title : model.NewThreadTitle.Trim();
            // In this branch the value returned by SavePlotThreadAsync is used as the thread ID
            // that the event is saved against.
            plotThreadId = await plots.SavePlotThreadAsync(new PlotThread {
                PlotLineID = model.PlotLineID.Value,
                ThreadTitle = threadTitle,
                ThreadTypeID = threadTypeId,
                ThreadStatusID = plannedStatusId,
                Importance = 5
            });
        }
        // EventTypeID is taken from the resolved lookup rather than the model, so an unmatched ID
        // is stored as the first event type's ID.
        return await plots.SaveThreadEventAsync(new ThreadEvent {
            PlotThreadID = plotThreadId,
            SceneID = model.SceneID,
            EventTypeID = eventType.ThreadEventTypeID,
            EventTitle = title,
            EventDescription = model.EventDescription
        });
    }

    public Task DeleteThreadEventAsync(int threadEventId) => plots.DeleteThreadEventAsync(threadEventId);

    /// <summary>
    /// Maps an event type name to a preferred thread type name, for example "False Lead" to
    /// "Suspicion". Any unlisted name maps to "Question". If no thread type carries the preferred
    /// name, the first thread type is used.
    /// </summary>
    private static int GetDefaultThreadTypeId(PlotLookupData lookupData, string eventTypeName) {
        var preferredTypeName = eventTypeName switch {
            "Clue Planted" => "Clue",
            "Question Raised" or "Question Answered" => "Question",
            "False Lead" => "Suspicion",
            "Payoff" => "Payoff Setup",
            "Promise Made" => "Promise",
            "Threat Introduced" => "Threat",
            _ => "Question"
        };
        return lookupData.ThreadTypes.FirstOrDefault(x => x.TypeName == preferredTypeName)?.ThreadTypeID ?? lookupData.ThreadTypes.First().ThreadTypeID;
    }

    /// <summary>
    /// Parent candidates come from the caller so that edit can exclude the current line. Book
    /// options read "Book 2: Title" with the BookID as value, and the book list is loaded per call
    /// using model.ProjectID, which must already be set.
    /// </summary>
    private async Task<PlotLineEditViewModel> PopulatePlotLineListsAsync(PlotLineEditViewModel model, PlotLookupData lookupData, IEnumerable<PlotLineItem> parentCandidates) {
        model.PlotLineTypes = ChapterService.ToSelectList(lookupData.PlotLineTypes, x => x.PlotLineTypeID, x => x.TypeName);
        model.BookOptions = (await books.ListByProjectAsync(model.ProjectID)).Select(x => new SelectListItem($"Book {x.BookNumber}: {x.BookTitle}", x.BookID.ToString())).ToList();
        model.ParentPlotLineOptions = parentCandidates.Select(x => new SelectListItem(x.PlotLineName, x.PlotLineID.ToString())).ToList();
        return model;
    }

    /// <summary>
    /// Loads the project's plot lines itself, so every line of the project is offered, including
    /// the one preselected by PlotLineID. Scene labels combine book, chapter and scene, for example
    /// "Title / Ch 3 / Scene 2: Name", with the SceneID as value.
    /// </summary>
    private async Task<PlotThreadEditViewModel> PopulatePlotThreadListsAsync(PlotThreadEditViewModel model, PlotLookupData lookupData) {
        var plotLines = await plots.ListPlotLinesAsync(model.ProjectID);
        model.PlotLineOptions = ChapterService.ToSelectList(plotLines, x => x.PlotLineID, x => x.PlotLineName);
        model.ThreadTypeOptions = ChapterService.ToSelectList(lookupData.ThreadTypes, x => x.ThreadTypeID, x => x.TypeName);
        model.ThreadStatusOptions = ChapterService.ToSelectList(lookupData.ThreadStatuses, x => x.ThreadStatusID, x => x.StatusName);
        model.SceneOptions = (await plots.ListSceneOptionsAsync(model.ProjectID)).Select(x => new SelectListItem($"{x.BookTitle} / Ch {x.ChapterNumber} / Scene {x.SceneNumber}: {x.SceneTitle}", x.SceneID.ToString())).ToList();
        return model;
    }
}
