/*
 * Serves the timeline page and its side actions by handing each request to the injected timeline
 * service, then either rendering a view or redirecting back to Index. Index and the settings GET
 * render the service's model, or return 404 when it is null. The POST actions save, move or add
 * through the service, then redirect with project, book and sometimes selected-scene route values
 * so the page reopens where the user was. Drag-and-drop outcomes reach the next request through
 * TempData under "TimelineDragMessage", which RunDropActionAsync writes for four drop actions and
 * DropMoveScene writes itself.
 */
using Microsoft.AspNetCore.Mvc;
using PlotLine.Services;
using PlotLine.ViewModels;

namespace PlotLine.Controllers;

public sealed class TimelineController : Controller
{
    private readonly ITimelineService _timeline;

    public TimelineController(ITimelineService timeline)
    {
        _timeline = timeline;
    }

    public async Task<IActionResult> Index([FromQuery] TimelineFilterViewModel filter)
    {
        // ProjectID 0 is the int default, so a request whose query string lacks a project is
        // rejected before the service is called.
        if (filter.ProjectID == 0)
        {
            return BadRequest("ProjectID is required.");
        }

        var model = await _timeline.GetAsync(filter);
        return model is null ? NotFound() : View(model);
    }

    public async Task<IActionResult> Settings(
        int projectId)
    {
        var model = await _timeline.GetSettingsAsync(projectId);

        return model is null
            ? NotFound()
            : View(model);
    }

    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> Settings(
        TimelineSettingsViewModel model)
    {
        // With Metric Shape on, an empty metric selection is an error. It is keyed to
        // SelectedMetricTypeIDs so the view can show it beside that field.
        if (model.ShowMetricShape
            && !model.SelectedMetricTypeIDs.Any())
        {
            ModelState.AddModelError(
                nameof(model.SelectedMetricTypeIDs),
                "Select at least one metric or disable Metric Shape.");
        }

        if (!ModelState.IsValid)
        {
            // On a failed post the page is rebuilt from freshly loaded settings. The metric option
            // list comes from the stored data, while the toggles and selection below are copied
            // from the post so the form shows what the user submitted.
            var current = await _timeline
                .GetSettingsAsync(model.ProjectID);

            if (current is null)
            {
                return NotFound();
            }

            current.ShowSceneCards =
                model.ShowSceneCards;

            current.ShowMetricShape =
                model.ShowMetricShape;

            current.ShowPlotLines =
                model.ShowPlotLines;

            current.ShowStoryAssets =
                model.ShowStoryAssets;

            current.ShowCharacterAppearances =
                model.ShowCharacterAppearances;

            current.ShowWarnings =
                model.ShowWarnings;

            current.SelectedMetricTypeIDs =
                model.SelectedMetricTypeIDs;

            // New option objects are built so each IsSelected follows the posted selection; for
            // example, posted IDs {2, 5} mark only options 2 and 5 as selected.
            current.MetricOptions = current
                .MetricOptions
                .Select(x => new TimelineMetricSettingOptionViewModel
                {
                    MetricTypeID = x.MetricTypeID,
                    MetricName = x.MetricName,
                    Description = x.Description,
                    SortOrder = x.SortOrder,
                    IsSelected =
                        model.SelectedMetricTypeIDs.Contains(
                            x.MetricTypeID)
                })
                .ToList();

            return View(current);
        }

        // Saving happens only after validation passes; the success text goes in TempData so it
        // survives the redirect.
        await _timeline.SaveSettingsAsync(model);

        TempData["TimelineSettingsMessage"] =
            "Timeline settings saved.";

        // Redirect after post sends the browser to the GET Settings action for the same project,
        // so a refresh does not resubmit the form.
        return RedirectToAction(
            nameof(Settings),
            new { model.ProjectID });
    }

    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> SavePreset(TimelinePresetSaveViewModel model)
    {
        await _timeline.SavePresetAsync(model);
        return RedirectToAction(nameof(Index), new
        {
            projectId = model.ProjectID,
            bookId = model.BookID
        });
    }

    public async Task<IActionResult> LoadPreset(int id)
    {
        var preset = await _timeline.GetPresetAsync(id);
        if (preset is null)
        {
            return NotFound();
        }

        // When the stored JSON is the literal null, Deserialize returns null and an empty filter
        // is used instead.
        var filter = System.Text.Json.JsonSerializer.Deserialize<TimelineFilterViewModel>(preset.FilterJson)
            ?? new TimelineFilterViewModel();

        // Project, book and focus are taken from the preset record itself and overwrite any values
        // the JSON held.
        filter.ProjectID = preset.ProjectID;
        filter.BookID = preset.BookID;
        filter.FocusType = preset.FocusType;
        filter.FocusID = preset.FocusID;

        // Passing the filter as route values turns its public properties into query string values,
        // which Index binds back through [FromQuery].
        return RedirectToAction(nameof(Index), filter);
    }

    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> DeletePreset(
        int id,
        int projectId,
        int? bookId)
    {
        await _timeline.ArchivePresetAsync(id);

        return RedirectToAction(
            nameof(Index),
            new
            {
                projectId,
                bookId
            });
    }

    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> DropMoveScene(TimelineSceneDropMoveViewModel model)
    {
        var summary = await _timeline.MoveSceneByDropAsync(model);
        // A message is written only when the service returns a summary. The plural is chosen by
        // count: 1 gives "1 warning", 3 gives "3 warnings".
        if (summary is not null)
        {
            TempData["TimelineDragMessage"] = $"Scene moved. Validation found {summary.WarningCount} warning{(summary.WarningCount == 1 ? "" : "s")}.";
        }

        // ReturnSelectedSceneID, not the moved scene, decides which scene is selected after the
        // redirect.
        return RedirectToAction(nameof(Index), new
        {
            projectId = model.ProjectID,
            bookId = model.BookID,
            selectedSceneId = model.ReturnSelectedSceneID
        });
    }

    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> DropCharacter(TimelineSceneCharacterDropViewModel model)
    {
        // The lambda defers the service call so RunDropActionAsync can wrap it; the redirect
        // reselects the scene that received the character.
        await RunDropActionAsync(() => _timeline.AddCharacterByDropAsync(model), "Character added to scene.");
        return RedirectToAction(nameof(Index), new
        {
            projectId = model.ReturnProjectID,
            bookId = model.ReturnBookID,
            selectedSceneId = model.SceneID
        });
    }

    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> DropAssetEvent(TimelineAssetEventDropViewModel model)
    {
        await RunDropActionAsync(() => _timeline.AddAssetEventByDropAsync(model), "Asset event added to scene.");
        return RedirectToAction(nameof(Index), new
        {
            projectId = model.ReturnProjectID,
            bookId = model.ReturnBookID,
            selectedSceneId = model.SceneID
        });
    }

    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> DropAssetDependency(TimelineAssetDependencyDropViewModel model)
    {
        // No scene is selected on return, unlike the character and asset event drops.
        await RunDropActionAsync(() => _timeline.AddAssetDependencyByDropAsync(model), "Asset dependency saved.");
        return RedirectToAction(nameof(Index), new
        {
            projectId = model.ReturnProjectID,
            bookId = model.ReturnBookID
        });
    }

    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> DropLocationRelationship(TimelineLocationRelationshipDropViewModel model)
    {
        // The project comes from model.ProjectID, while the book uses the Return field.
        await RunDropActionAsync(() => _timeline.AddLocationRelationshipByDropAsync(model), "Location relationship saved.");
        return RedirectToAction(nameof(Index), new
        {
            projectId = model.ProjectID,
            bookId = model.ReturnBookID
        });
    }

    /// <summary>
    /// Only InvalidOperationException is caught, and its message is shown to the user as the drag
    /// message. Any other exception propagates. The success text is set only after the action
    /// completes.
    /// </summary>
    private async Task RunDropActionAsync(Func<Task> action, string successMessage)
    {
        try
        {
            await action();
            TempData["TimelineDragMessage"] = successMessage;
        }
        catch (InvalidOperationException ex)
        {
            TempData["TimelineDragMessage"] = ex.Message;
        }
    }
}
