/*
 * Handles the scene editor's web requests: it renders the create and edit forms, saves scenes, and
 * adds or removes the records tied to a scene by passing each posted model to the matching
 * service. Those records are thread, asset, custody, location, character, knowledge, relationship
 * and dependency events, notes, checklist items and attachments. Nearly every post ends in the
 * same return rule, which RedirectForScene holds and some actions repeat inline: a posted project
 * id sends the user to the Timeline with the scene selected, otherwise to this scene's Edit page.
 * Uploads are written under the web root by SaveUploadedAttachmentAsync, and DeleteAttachment maps
 * the stored web path back to disk through DeleteUploadedAttachment. Input errors on the workspace
 * forms are reported through TempData after a redirect, not by redisplaying the form.
 */
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using PlotLine.Services;
using PlotLine.ViewModels;

namespace PlotLine.Controllers;

public sealed class ScenesController : Controller
{
    private readonly ISceneService _scenes;
    private readonly IPlotService _plots;
    private readonly IAssetService _assets;
    private readonly ICharacterService _characters;
    private readonly ILocationService _locations;
    private readonly IWriterWorkspaceService _writerWorkspace;
    /// <summary>
    /// Supplies WebRootPath, the folder under which attachment uploads are written and from which
    /// they are later deleted.
    /// </summary>
    private readonly IWebHostEnvironment _environment;
    /// <summary>
    /// 25 × 1024 × 1024 = 26,214,400 bytes; a file of exactly that size is accepted, and one byte
    /// more is rejected.
    /// </summary>
    private const long MaxAttachmentBytes = 25 * 1024 * 1024;

    public ScenesController(
        ISceneService scenes,
        IPlotService plots,
        IAssetService assets,
        ICharacterService characters,
        ILocationService locations,
        IWriterWorkspaceService writerWorkspace,
        IWebHostEnvironment environment)
    {
        _scenes = scenes;
        _plots = plots;
        _assets = assets;
        _characters = characters;
        _locations = locations;
        _writerWorkspace = writerWorkspace;
        _environment = environment;
    }

    // GET: Scenes/Create?chapterId=3
    public async Task<IActionResult> Create(int chapterId)
    {
        // Create reuses the Edit view; the service returns null when it cannot build a form for
        // chapterId, and that becomes a 404.
        var model = await _scenes.GetCreateAsync(chapterId);

        if (model is null)
        {
            return NotFound();
        }

        return View("Edit", model);
    }

    // GET: Scenes/Edit/5
    public async Task<IActionResult> Edit(int id)
    {
        var model = await _scenes.GetEditAsync(id);

        if (model is null)
        {
            return NotFound();
        }

        return View(model);
    }

    // POST: Scenes/Save
    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> Save(SceneEditViewModel model)
    {
        if (!ModelState.IsValid)
        {
            // The option lists and related records are not posted, so they come from a fresh form;
            // the fields show the posted values, which ModelState keeps.
            var form = model.SceneID == 0 ? await _scenes.GetCreateAsync(model.ChapterID) : await _scenes.GetEditAsync(model.SceneID);
            // Null here means the scene or chapter could not be loaded, so there is no form to
            // redisplay.
            if (form is null)
            {
                return NotFound();
            }

            // Only the purpose selections are copied from the post onto the fresh form; ModelState
            // supplies the other posted field values when the view renders.
            form.SelectedPurposeTypeIds = model.SelectedPurposeTypeIds;
            return View("Edit", form);
        }

        // SaveAsync returns the scene's id, which for a new scene (SceneID 0) is the one just
        // created; both redirects below use it rather than model.SceneID.
        var sceneId = await _scenes.SaveAsync(model);

        // A save started from Timeline returns to Timeline with the saved
        // scene selected instead of going back to the scene editor.
        if (model.ReturnToTimeline && model.ReturnProjectID.HasValue)
        {
            // This path needs ReturnToTimeline as well as ReturnProjectID; a project id without
            // the flag falls through to the scene editor.
            return RedirectToAction(
                "Index",
                "Timeline",
                new
                {
                    projectId = model.ReturnProjectID.Value,
                    bookId = model.ReturnBookID,
                    selectedSceneId = sceneId
                });
        }

        return RedirectToAction("Edit", new { id = sceneId });
    }

    // POST: Scenes/Archive
    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> Archive(int id, int chapterId)
    {
        await _scenes.ArchiveAsync(id);

        // TempData outlives the redirect and is read by the next request, so the chapter page can
        // show the message once.
        TempData["ArchiveMessage"] = "Scene archived. You can restore it from Archived Items.";

        return RedirectToAction("Details", "Chapters", new { id = chapterId });
    }

    // POST: Scenes/MoveUp
    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> MoveUp(int id, int chapterId)
    {
        // The direction is passed as the string "Up" or "Down"; the reordering within the chapter
        // is done by the service.
        await _scenes.MoveAsync(id, "Up");

        return RedirectToAction("Details", "Chapters", new { id = chapterId });
    }

    // POST: Scenes/MoveDown
    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> MoveDown(int id, int chapterId)
    {
        await _scenes.MoveAsync(id, "Down");

        return RedirectToAction("Details", "Chapters", new { id = chapterId });
    }

    // POST: Scenes/AddThreadEvent
    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> AddThreadEvent(ThreadEventCreateViewModel model)
    {
        // The redirect below follows the same rule as RedirectForScene: a return project id leads
        // back to the Timeline with this scene selected, otherwise to the scene editor.
        await _plots.AddThreadEventAsync(model);

        if (model.ReturnProjectID.HasValue)
        {
            return RedirectToAction(
                "Index",
                "Timeline",
                new
                {
                    projectId = model.ReturnProjectID.Value,
                    bookId = model.ReturnBookID,
                    selectedSceneId = model.SceneID
                });
        }

        return RedirectToAction("Edit", new { id = model.SceneID });
    }

    // POST: Scenes/DeleteThreadEvent
    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> DeleteThreadEvent(
        int id,
        int sceneId,
        int? projectId,
        int? bookId)
    {
        // Deleting needs only the event id; sceneId, projectId and bookId are posted only to
        // choose where the user returns.
        await _plots.DeleteThreadEventAsync(id);

        if (projectId.HasValue)
        {
            return RedirectToAction(
                "Index",
                "Timeline",
                new
                {
                    projectId = projectId.Value,
                    bookId,
                    selectedSceneId = sceneId
                });
        }

        return RedirectToAction("Edit", new { id = sceneId });
    }

    // POST: Scenes/AddAssetEvent
    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> AddAssetEvent(AssetEventCreateViewModel model)
    {
        await _assets.AddAssetEventAsync(model);

        if (model.ReturnProjectID.HasValue)
        {
            return RedirectToAction(
                "Index",
                "Timeline",
                new
                {
                    projectId = model.ReturnProjectID.Value,
                    bookId = model.ReturnBookID,
                    selectedSceneId = model.SceneID
                });
        }

        return RedirectToAction("Edit", new { id = model.SceneID });
    }

    // POST: Scenes/DeleteAssetEvent
    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> DeleteAssetEvent(
        int id,
        int sceneId,
        int? projectId,
        int? bookId)
    {
        await _assets.DeleteAssetEventAsync(id);

        if (projectId.HasValue)
        {
            return RedirectToAction(
                "Index",
                "Timeline",
                new
                {
                    projectId = projectId.Value,
                    bookId,
                    selectedSceneId = sceneId
                });
        }

        return RedirectToAction("Edit", new { id = sceneId });
    }

    // POST: Scenes/AddAssetCustodyEvent
    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> AddAssetCustodyEvent(AssetCustodyCreateViewModel model)
    {
        await _assets.AddCustodyEventAsync(model);

        if (model.ReturnProjectID.HasValue)
        {
            return RedirectToAction(
                "Index",
                "Timeline",
                new
                {
                    projectId = model.ReturnProjectID.Value,
                    bookId = model.ReturnBookID,
                    selectedSceneId = model.SceneID
                });
        }

        return RedirectToAction("Edit", new { id = model.SceneID });
    }

    // POST: Scenes/AddSceneAssetLocation
    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> AddSceneAssetLocation(SceneAssetLocationCreateViewModel model)
    {
        await _locations.SaveSceneAssetLocationAsync(model);

        return RedirectForScene(model.SceneID, model.ReturnProjectID, model.ReturnBookID);
    }

    // POST: Scenes/DeleteSceneAssetLocation
    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> DeleteSceneAssetLocation(
        int id,
        int sceneId,
        int? projectId,
        int? bookId)
    {
        await _locations.DeleteSceneAssetLocationAsync(id);

        return RedirectForScene(sceneId, projectId, bookId);
    }

    // POST: Scenes/DeleteAssetCustodyEvent
    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> DeleteAssetCustodyEvent(
        int id,
        int sceneId,
        int? projectId,
        int? bookId)
    {
        await _assets.DeleteCustodyEventAsync(id);

        if (projectId.HasValue)
        {
            return RedirectToAction(
                "Index",
                "Timeline",
                new
                {
                    projectId = projectId.Value,
                    bookId,
                    selectedSceneId = sceneId
                });
        }

        return RedirectToAction("Edit", new { id = sceneId });
    }

    // POST: Scenes/AddSceneCharacter
    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> AddSceneCharacter(SceneCharacterCreateViewModel model)
    {
        // Only InvalidOperationException is caught, and its message is kept in TempData for the
        // page the redirect lands on; any other exception still propagates.
        try
        {
            await _characters.AddSceneCharacterAsync(model);
        }
        catch (InvalidOperationException ex)
        {
            TempData["SceneCharacterAddError"] = ex.Message;
        }

        // This redirect runs whether or not the add succeeded, so a refused add returns the user
        // to the same page.
        return RedirectForScene(model.SceneID, model.ReturnProjectID, model.ReturnBookID);
    }

    // POST: Scenes/UpdateSceneCharacter
    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> UpdateSceneCharacter(SceneCharacterEditViewModel model)
    {
        await _characters.UpdateSceneCharacterAsync(model);

        return RedirectForScene(model.SceneID, model.ReturnProjectID, model.ReturnBookID);
    }

    // POST: Scenes/DeleteSceneCharacter
    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> DeleteSceneCharacter(
        int id,
        int sceneId,
        int? projectId,
        int? bookId)
    {
        await _characters.DeleteSceneCharacterAsync(id);

        return RedirectForScene(sceneId, projectId, bookId);
    }

    // POST: Scenes/AddSceneDependency
    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> AddSceneDependency(SceneDependencyCreateViewModel model)
    {
        await _scenes.AddDependencyAsync(model);

        // The dependency model names the scene being edited CurrentSceneID, and that is the scene
        // the user returns to.
        return RedirectForScene(model.CurrentSceneID, model.ReturnProjectID, model.ReturnBookID);
    }

    // POST: Scenes/DeleteSceneDependency
    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> DeleteSceneDependency(
        int id,
        int sceneId,
        int? projectId,
        int? bookId)
    {
        await _scenes.DeleteDependencyAsync(id);

        return RedirectForScene(sceneId, projectId, bookId);
    }

    // POST: Scenes/PreviewMove
    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> PreviewMove(SceneMoveRequestViewModel model)
    {
        // This step only renders the MovePreview view; ConfirmMove carries out the move with the
        // same request model.
        var preview = await _scenes.GetMovePreviewAsync(model);

        if (preview is null)
        {
            return NotFound();
        }

        return View("MovePreview", preview);
    }

    // POST: Scenes/ConfirmMove
    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> ConfirmMove(SceneMoveRequestViewModel model)
    {
        await _scenes.MoveToChapterAsync(model);

        return RedirectForScene(model.SceneID, model.ReturnProjectID, model.ReturnBookID);
    }

    // POST: Scenes/RenumberChapter
    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> RenumberChapter(
        int chapterId,
        int? projectId,
        int? bookId,
        int? sceneId)
    {
        await _scenes.RenumberChapterAsync(chapterId);

        // A posted sceneId returns the user to that scene in the editor or the Timeline; without
        // one the user goes to the chapter's details page.
        if (sceneId.HasValue)
        {
            return RedirectForScene(sceneId.Value, projectId, bookId);
        }

        return RedirectToAction("Details", "Chapters", new { id = chapterId });
    }

    // POST: Scenes/AddCharacterAttributeEvent
    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> AddCharacterAttributeEvent(CharacterAttributeEventCreateViewModel model)
    {
        await _characters.AddAttributeEventAsync(model);

        return RedirectForScene(model.SceneID, model.ReturnProjectID, model.ReturnBookID);
    }

    // POST: Scenes/AddCharacterKnowledge
    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> AddCharacterKnowledge(CharacterKnowledgeCreateViewModel model)
    {
        await _characters.AddKnowledgeAsync(model);

        return RedirectForScene(model.SceneID, model.ReturnProjectID, model.ReturnBookID);
    }

    // POST: Scenes/DeleteCharacterKnowledge
    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> DeleteCharacterKnowledge(
        int id,
        int sceneId,
        int? projectId,
        int? bookId)
    {
        await _characters.DeleteKnowledgeAsync(id);

        return RedirectForScene(sceneId, projectId, bookId);
    }

    // POST: Scenes/AddRelationshipEvent
    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> AddRelationshipEvent(RelationshipEventCreateViewModel model)
    {
        await _characters.AddRelationshipEventAsync(model);

        return RedirectForScene(model.SceneID, model.ReturnProjectID, model.ReturnBookID);
    }

    // POST: Scenes/DeleteRelationshipEvent
    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> DeleteRelationshipEvent(
        int id,
        int sceneId,
        int? projectId,
        int? bookId)
    {
        await _characters.DeleteRelationshipEventAsync(id);

        return RedirectForScene(sceneId, projectId, bookId);
    }

    // POST: Scenes/SaveWorkflow
    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> SaveWorkflow(SceneWorkflowEditViewModel model)
    {
        await _writerWorkspace.SaveSceneWorkflowAsync(model);

        return RedirectForScene(model.SceneID, model.ReturnProjectID, model.ReturnBookID);
    }

    // POST: Scenes/SaveNote
    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> SaveNote(SceneNoteEditViewModel model)
    {
        // Blank or whitespace-only text is refused before the service is called, and the error is
        // shown through TempData after the redirect.
        if (string.IsNullOrWhiteSpace(model.NoteText))
        {
            TempData["WriterWorkspaceError"] = "Enter note text before saving.";
            return RedirectForScene(model.SceneID, model.ReturnProjectID, model.ReturnBookID);
        }

        await _writerWorkspace.SaveNoteAsync(model);

        return RedirectForScene(model.SceneID, model.ReturnProjectID, model.ReturnBookID);
    }

    // POST: Scenes/DeleteNote/5
    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> DeleteNote(
        int id,
        int sceneId,
        int? projectId,
        int? bookId)
    {
        await _writerWorkspace.DeleteNoteAsync(id);

        return RedirectForScene(sceneId, projectId, bookId);
    }

    // POST: Scenes/SaveChecklistItem
    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> SaveChecklistItem(SceneChecklistItemEditViewModel model)
    {
        if (string.IsNullOrWhiteSpace(model.ItemText))
        {
            TempData["WriterWorkspaceError"] = "Enter checklist text before saving.";
            return RedirectForScene(model.SceneID, model.ReturnProjectID, model.ReturnBookID);
        }

        await _writerWorkspace.SaveChecklistItemAsync(model);

        return RedirectForScene(model.SceneID, model.ReturnProjectID, model.ReturnBookID);
    }

    // POST: Scenes/DeleteChecklistItem/5
    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> DeleteChecklistItem(
        int id,
        int sceneId,
        int? projectId,
        int? bookId)
    {
        await _writerWorkspace.DeleteChecklistItemAsync(id);

        return RedirectForScene(sceneId, projectId, bookId);
    }

    // POST: Scenes/SaveAttachment
    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> SaveAttachment(SceneAttachmentEditViewModel model)
    {
        // The checks run in order: title, then size, then storing the upload, then requiring
        // either a file path or an external link.
        if (string.IsNullOrWhiteSpace(model.Title))
        {
            TempData["WriterWorkspaceError"] = "Enter an attachment title before saving.";
            return RedirectForScene(model.SceneID, model.ReturnProjectID, model.ReturnBookID);
        }

        // Size is checked before anything is written, so an oversized file never reaches disk.
        if (model.UploadedFile is not null && model.UploadedFile.Length > MaxAttachmentBytes)
        {
            TempData["WriterWorkspaceError"] = "Attachment files must be 25 MB or smaller.";
            return RedirectForScene(model.SceneID, model.ReturnProjectID, model.ReturnBookID);
        }

        // A zero-length upload is skipped and leaves any posted FilePath in place; a stored upload
        // replaces FilePath with its web path.
        if (model.UploadedFile is not null && model.UploadedFile.Length > 0)
        {
            model.FilePath = await SaveUploadedAttachmentAsync(model.SceneID, model.UploadedFile);
        }

        // This passes if an upload was just stored or a path or link was posted; for example, an
        // empty file with no URL and no posted path is rejected here.
        if (string.IsNullOrWhiteSpace(model.FilePath) && string.IsNullOrWhiteSpace(model.ExternalUrl))
        {
            TempData["WriterWorkspaceError"] = "Upload a file or enter an external link.";
            return RedirectForScene(model.SceneID, model.ReturnProjectID, model.ReturnBookID);
        }

        await _writerWorkspace.SaveAttachmentAsync(model);

        return RedirectForScene(model.SceneID, model.ReturnProjectID, model.ReturnBookID);
    }

    // POST: Scenes/DeleteAttachment/5
    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> DeleteAttachment(
        int id,
        int sceneId,
        int? projectId,
        int? bookId,
        string? filePath)
    {
        // The file removed is the one the deleted attachment names, not the posted path.
        filePath = (await _scenes.GetEditAsync(sceneId))?.Attachments.FirstOrDefault(x => x.SceneAttachmentID == id)?.FilePath;
        // The path is read before the record is removed because the lookup goes through the
        // scene's current attachments; if the scene or attachment is not found, the path is null
        // and no file is touched.
        await _writerWorkspace.DeleteAttachmentAsync(id);

        // The file is removed only after the record deletion completes, so if the service throws,
        // the file stays on disk.
        DeleteUploadedAttachment(filePath);

        return RedirectForScene(sceneId, projectId, bookId);
    }

    /// <summary>
    /// With a project id, the user goes to Timeline Index for that project and book (bookId may be
    /// null) with the scene selected; otherwise to this controller's Edit for the scene.
    /// </summary>
    private IActionResult RedirectForScene(
        int sceneId,
        int? projectId,
        int? bookId)
    {
        if (projectId.HasValue)
        {
            return RedirectToAction(
                "Index",
                "Timeline",
                new
                {
                    projectId = projectId.Value,
                    bookId,
                    selectedSceneId = sceneId
                });
        }

        return RedirectToAction("Edit", new { id = sceneId });
    }

    private async Task<string> SaveUploadedAttachmentAsync(int sceneId, IFormFile uploadedFile)
    {
        // Each scene gets its own folder under the web root; for example, scene 7 stores into
        // uploads/scenes/7.
        var uploadRoot = Path.Combine(
            _environment.WebRootPath,
            "uploads",
            "scenes",
            sceneId.ToString());

        // Creates the folder and any missing parents, and does nothing if it already exists.
        Directory.CreateDirectory(uploadRoot);

        // GetFileName drops any directory part of the client-supplied name and keeps only its last
        // segment.
        var originalName = Path.GetFileName(uploadedFile.FileName);
        var safeName = MakeSafeFileName(originalName);
        // The 32-hex-digit Guid prefix (format N) keeps stored names unique, so two uploads with
        // the same name never overwrite each other.
        var storedName = $"{Guid.NewGuid():N}_{safeName}";
        var absolutePath = Path.Combine(uploadRoot, storedName);

        await using var stream = System.IO.File.Create(absolutePath);
        await uploadedFile.CopyToAsync(stream);

        // The result is a forward-slash web path, the form DeleteUploadedAttachment expects; for
        // example, scene 7 and "My Notes.pdf" give /uploads/scenes/7/, then the Guid, an
        // underscore and My-Notes.pdf.
        return $"/uploads/scenes/{sceneId}/{storedName}";
    }

    private static string MakeSafeFileName(string fileName)
    {
        // An empty or whitespace-only name falls back to "attachment".
        var value = string.IsNullOrWhiteSpace(fileName) ? "attachment" : fileName;

        // Each character the platform forbids in file names becomes a hyphen; which characters
        // these are depends on the operating system.
        foreach (var invalidChar in Path.GetInvalidFileNameChars())
        {
            value = value.Replace(invalidChar, '-');
        }

        // Runs of spaces, tabs and line breaks collapse into one hyphen, and leading or trailing
        // ones vanish; for example, "My  Draft 2.docx" becomes "My-Draft-2.docx".
        value = string.Join("-", value.Split(
            new[] { ' ', '\t', '\r', '\n' },
            StringSplitOptions.RemoveEmptyEntries));

        // Longer names keep their last 120 characters, so the extension survives; the Guid prefix
        // is added on top of this length.
        if (value.Length > 120)
        {
            value = value[^120..];
        }

        return value;
    }

    private void DeleteUploadedAttachment(string? filePath)
    {
        // Only paths in the stored upload form are handled; a blank path or one not starting with
        // /uploads/scenes/ in any letter case is ignored.
        if (string.IsNullOrWhiteSpace(filePath)
            || !filePath.StartsWith(
                "/uploads/scenes/",
                StringComparison.OrdinalIgnoreCase))
        {
            return;
        }

        var uploadsRoot = Path.GetFullPath(Path.Combine(_environment.WebRootPath, "uploads"));
        // The web path becomes a relative file path by dropping the leading slash and switching to
        // the platform separator; for example, /uploads/scenes/7/a.pdf becomes
        // uploads/scenes/7/a.pdf.
        var relativePath = filePath.TrimStart('/').Replace('/', Path.DirectorySeparatorChar);
        // GetFullPath resolves any . or .. segments, so the prefix check below compares the real
        // target path.
        var absolutePath = Path.GetFullPath(Path.Combine(_environment.WebRootPath, relativePath));

        // The file is deleted only if it resolves inside the uploads folder and exists; a missing
        // file is skipped without error.
        if (!absolutePath.StartsWith(uploadsRoot, StringComparison.OrdinalIgnoreCase)
            || !System.IO.File.Exists(absolutePath))
        {
            return;
        }

        System.IO.File.Delete(absolutePath);
    }
}
