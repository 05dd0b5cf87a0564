/*
 * Serves a project's story asset pages: listing, creating, editing and viewing assets, saving and
 * archiving them, and adding or removing dependencies between assets, each through IAssetService.
 * Every GET turns a null model from the service into a 404. Posts return either to an asset's
 * details or to the project's asset list.
 */
using Microsoft.AspNetCore.Mvc;
using PlotLine.Services;
using PlotLine.ViewModels;

namespace PlotLine.Controllers;

public sealed class StoryAssetsController : Controller
{
    private readonly IAssetService _assets;

    public StoryAssetsController(IAssetService assets)
    {
        _assets = assets;
    }

    // GET: StoryAssets/Index?projectId=1
    public async Task<IActionResult> Index(int projectId)
    {
        var model = await _assets.GetAssetsAsync(projectId);

        if (model is null)
        {
            return NotFound();
        }

        return View(model);
    }

    // GET: StoryAssets/Create?projectId=1
    public async Task<IActionResult> Create(int projectId)
    {
        var model = await _assets.GetCreateAssetAsync(projectId);

        if (model is null)
        {
            return NotFound();
        }

        return View("Edit", model);
    }

    // GET: StoryAssets/Edit/5
    public async Task<IActionResult> Edit(int id)
    {
        var model = await _assets.GetEditAssetAsync(id);

        if (model is null)
        {
            return NotFound();
        }

        return View(model);
    }

    // GET: StoryAssets/Details/5
    public async Task<IActionResult> Details(int id)
    {
        var model = await _assets.GetAssetDetailAsync(id);

        if (model is null)
        {
            return NotFound();
        }

        return View(model);
    }

    // POST: StoryAssets/Save
    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> Save(StoryAssetEditViewModel model)
    {
        if (!ModelState.IsValid)
        {
            // The option lists and the project are not posted, so they come from a fresh form.
            var form = await _assets.GetCreateAssetAsync(model.ProjectID);

            // The fresh form is always built with GetCreateAssetAsync, even when editing, because
            // only its project and option lists are used; null means the project could not be
            // loaded.
            if (form is null)
            {
                return NotFound();
            }

            (model.Project, model.AssetKindOptions, model.AssetStateOptions, model.LocationOptions) = (form.Project, form.AssetKindOptions, form.AssetStateOptions, form.LocationOptions);
            // The posted model itself is redisplayed with those lists copied onto it, so the
            // entered fields stay as typed.
            return View("Edit", model);
        }

        // The redirect uses the id that SaveAssetAsync returns, not the id that was posted.
        var assetId = await _assets.SaveAssetAsync(model);

        return RedirectToAction("Details", new { id = assetId });
    }

    // POST: StoryAssets/Archive
    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> Archive(int id, int projectId)
    {
        await _assets.ArchiveAssetAsync(id);

        TempData["ArchiveMessage"] = "Asset archived. You can restore it from Archived Items.";

        return RedirectToAction("Index", new { projectId });
    }

    // POST: StoryAssets/AddDependency
    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> AddDependency(AssetDependencyEditViewModel model, int returnAssetId)
    {
        // The return page comes from returnAssetId, not from the dependency's own asset ids.
        await _assets.SaveDependencyAsync(model);

        return RedirectToAction("Details", new { id = returnAssetId });
    }

    // POST: StoryAssets/DropDependency
    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> DropDependency(AssetDependencyEditViewModel model)
    {
        // A dependency from an asset to itself is skipped without an error; the user returns to
        // the project's asset list either way.
        if (model.SourceAssetID != model.TargetAssetID)
        {
            await _assets.SaveDependencyAsync(model);
        }

        return RedirectToAction("Index", new { projectId = model.ProjectID });
    }

    // POST: StoryAssets/DeleteDependency
    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> DeleteDependency(int id, int returnAssetId)
    {
        await _assets.DeleteDependencyAsync(id);

        return RedirectToAction("Details", new { id = returnAssetId });
    }
}
