/*
 * Serves location pages and location relationships through ILocationService, answering 404
 * whenever the service returns null. Create shares the Edit view, and both post to Save. On
 * invalid input, Save refills the project and the option lists from a fresh create or edit form,
 * then shows Edit again. The relationship actions return to a location's Details page, chosen by
 * ids that the form posts.
 */
using Microsoft.AspNetCore.Mvc;
using PlotLine.Services;
using PlotLine.ViewModels;

namespace PlotLine.Controllers;

public sealed class LocationsController : Controller
{
    private readonly ILocationService _locations;

    public LocationsController(ILocationService locations)
    {
        _locations = locations;
    }

    // GET: Locations/Index?projectId=1
    public async Task<IActionResult> Index(int projectId)
    {
        var model = await _locations.GetLocationsAsync(projectId);

        if (model is null)
        {
            return NotFound();
        }

        return View(model);
    }

    // GET: Locations/Create?projectId=1
    public async Task<IActionResult> Create(int projectId)
    {
        var model = await _locations.GetCreateAsync(projectId);

        if (model is null)
        {
            return NotFound();
        }

        return View("Edit", model);
    }

    // GET: Locations/Edit/5
    public async Task<IActionResult> Edit(int id)
    {
        var model = await _locations.GetEditAsync(id);

        if (model is null)
        {
            return NotFound();
        }

        return View(model);
    }

    // GET: Locations/Details/5
    public async Task<IActionResult> Details(int id)
    {
        var model = await _locations.GetDetailAsync(id);

        if (model is null)
        {
            return NotFound();
        }

        return View(model);
    }

    // POST: Locations/Save
    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> Save(LocationEditViewModel model)
    {
        // The refill source depends on LocationID. With 0, it loads the create form for ProjectID
        // (say project 4). Any other value, say 9, loads the edit form for location 9.
        if (!ModelState.IsValid)
        {
            // The option lists and the project are not posted, so they come from a fresh form.
            var form = model.LocationID == 0 ? await _locations.GetCreateAsync(model.ProjectID) : await _locations.GetEditAsync(model.LocationID);

            if (form is null)
            {
                // Without a form there is nothing to refill the lists from, so the request ends in
                // 404.
                return NotFound();
            }

            (model.Project, model.ParentLocationOptions, model.LocationTypeOptions) = (form.Project, form.ParentLocationOptions, form.LocationTypeOptions);
            // The values the user typed stay as posted; only the project and the two option lists
            // were replaced above.
            return View("Edit", model);
        }

        var locationId = await _locations.SaveAsync(model);

        return RedirectToAction("Details", new { id = locationId });
    }

    // POST: Locations/Archive
    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> Archive(int id, int projectId)
    {
        await _locations.ArchiveAsync(id);

        TempData["ArchiveMessage"] = "Location archived. You can restore it from Archived Items.";

        return RedirectToAction("Index", new { projectId });
    }

    // POST: Locations/SaveRelationship
    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> SaveRelationship(LocationRelationshipEditViewModel model)
    {
        await _locations.SaveRelationshipAsync(model);

        // After a relationship is saved, the user returns to the source location given by
        // FromLocationID, not to the related location.
        return RedirectToAction("Details", new { id = model.FromLocationID });
    }

    // POST: Locations/ArchiveRelationship
    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> ArchiveRelationship(int id, int returnLocationId)
    {
        await _locations.ArchiveRelationshipAsync(id);

        // returnLocationId comes from the form, because the relationship's locations are not
        // looked up after archiving.
        return RedirectToAction("Details", new { id = returnLocationId });
    }
}
