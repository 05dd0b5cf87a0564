/*
 * Serves character pages and relationship edits through ICharacterService. Index and Create always
 * get a model back, so a missing project is detected from its contents: a ProjectID of 0 on Index
 * and a null Project on Create. Save re-renders Edit on invalid input after fetching the project
 * again. The relationship actions redirect to a character's Details page.
 */
using Microsoft.AspNetCore.Mvc;
using PlotLine.Services;
using PlotLine.ViewModels;

namespace PlotLine.Controllers;

public sealed class CharactersController(ICharacterService characters) : Controller
{
    public async Task<IActionResult> Index(int projectId)
    {
        var model = await characters.GetCharactersAsync(projectId);
        // The service returns a model even for an unknown project, so this action treats a
        // ProjectID of 0 on that model as not found.
        return model.Project.ProjectID == 0 ? NotFound() : View(model);
    }

    public async Task<IActionResult> Create(int projectId)
    {
        var model = await characters.GetCreateCharacterAsync(projectId);
        return model.Project is null ? NotFound() : View("Edit", model);
    }

    public async Task<IActionResult> Edit(int id)
    {
        var model = await characters.GetEditCharacterAsync(id);
        return model is null ? NotFound() : View(model);
    }

    public async Task<IActionResult> Details(int id)
    {
        var model = await characters.GetCharacterDetailAsync(id);
        return model is null ? NotFound() : View(model);
    }

    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> Save(CharacterEditViewModel model)
    {
        if (!ModelState.IsValid)
        {
            // The project is not posted, so it comes from a fresh form for the same project.
            model.Project = (await characters.GetCreateCharacterAsync(model.ProjectID)).Project;
            return model.Project is null ? NotFound() : View("Edit", model);
        }

        var characterId = await characters.SaveCharacterAsync(model);
        return RedirectToAction(nameof(Details), new { id = characterId });
    }

    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> Archive(int id, int projectId)
    {
        await characters.ArchiveCharacterAsync(id);
        TempData["ArchiveMessage"] = "Character archived. You can restore it from Archived Items.";
        return RedirectToAction(nameof(Index), new { projectId });
    }

    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> SaveInitialRelationship(InitialRelationshipEditViewModel model)
    {
        await characters.SaveInitialRelationshipAsync(model);
        // When ReturnCharacterID is set, it chooses which character's page to return to; otherwise
        // the relationship's CharacterID is used. For example, ReturnCharacterID 7 with
        // CharacterID 3 redirects to Details/7.
        return RedirectToAction(nameof(Details), new { id = model.ReturnCharacterID ?? model.CharacterID });
    }

    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> ArchiveRelationship(int id, int characterId)
    {
        await characters.ArchiveRelationshipAsync(id);
        TempData["ArchiveMessage"] = "Relationship archived. You can restore it from Archived Items.";
        // The characterId posted with the form picks the page to return to.
        return RedirectToAction(nameof(Details), new { id = characterId });
    }
}
