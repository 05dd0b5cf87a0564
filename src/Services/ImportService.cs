/*
 * Reads a JSON outline package from an uploaded file or pasted text and turns it into a preview, a
 * plain-text validation report or a new project. PreviewAsync is the single entry for reading and
 * checking. ImportAsync and BuildValidationReportAsync each call it again and read what it leaves
 * on the shared view model: Preview, JsonText, StatusMessage and TechnicalDetail. Writing happens
 * only in ImportAsync, only through the injected repository, and only after the view model's
 * CanImport gate and the dry-run check. Importance values pass through one shared converter, both
 * when the package is deserialized and when the corrections it made are listed.
 */
using System.Data.Common;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;
using PlotLine.Data;
using PlotLine.Models;
using PlotLine.ViewModels;

namespace PlotLine.Services;

/// <summary>
/// JSON package import. The preview reads and checks the package without writing; the import runs
/// the same preview, passes the CanImport gate and writes the package as one new project through
/// ImportRepository; a dry run stops after the gate with the counts the import would create.
/// </summary>
public sealed class ImportService(IImportRepository imports) : IImportService
{
    /// <summary>
    /// One converter instance serves both option sets, so the importance read into the package and
    /// the one reported as a correction follow the same rules.
    /// </summary>
    private static readonly ImportImportanceJsonConverter ImportanceConverter = new();
    /// <summary>
    /// Used only to re-read a single importance value on its own, so the report can show what that
    /// value became.
    /// </summary>
    private static readonly JsonSerializerOptions ImportanceOptions = new() { Converters = { ImportanceConverter } };

    /// <summary>
    /// camelCase names as in SampleJson. Every "importance" field, of whatever object, is read by
    /// ImportImportanceJsonConverter; the scene orders and other numbers are read as they are. A
    /// null where the package types allow none is a JSON error, like any other wrong shape.
    /// </summary>
    private static readonly JsonSerializerOptions PackageOptions = new(JsonSerializerDefaults.Web)
    {
        RespectNullableAnnotations = true,
        TypeInfoResolver = new DefaultJsonTypeInfoResolver
        {
            Modifiers =
            {
                info =>
                {
                    // The modifier runs for each type contract the resolver builds. Property names
                    // here are JSON names after the camelCase policy, so any C# property named
                    // Importance on any package type is matched.
                    foreach (var property in info.Properties.Where(x => x.Name == "importance"))
                    {
                        // Setting the converter on the property affects only that property, so
                        // other integers, such as scene orders, keep the default number handling.
                        property.CustomConverter = ImportanceConverter;
                    }
                }
            }
        }
    };

    /// <summary>
    /// Mutates the view model passed in and returns that same instance, so callers read the outcome
    /// from Preview and StatusMessage rather than from a separate result.
    /// </summary>
    public async Task<ImportIndexViewModel> PreviewAsync(ImportIndexViewModel model)
    {
        // Cleared first so that on every early return below Preview is null, which is how
        // ImportAsync and the report detect a failed read.
        model.Preview = null;
        // A non-empty file overwrites any pasted text, so the file wins when both are given.
        if (model.JsonFile is { Length: > 0 })
        {
            using var reader = new StreamReader(model.JsonFile.OpenReadStream());
            model.JsonText = await reader.ReadToEndAsync();
        }

        // Whitespace-only text counts as nothing to preview.
        if (string.IsNullOrWhiteSpace(model.JsonText))
        {
            model.StatusMessage = "Choose a JSON file or paste a package, then preview it.";
            return model;
        }

        PlotLineImportPackage? package;
        var corrections = new List<string>();
        try
        {
            // The text is parsed once. The same document is deserialized and then walked for
            // importance corrections, so a parse or shape error skips the correction search
            // entirely.
            using var document = JsonDocument.Parse(model.JsonText);
            package = document.Deserialize<PlotLineImportPackage>(PackageOptions);
            FindImportanceCorrections(document.RootElement, "package", corrections);
        }
        catch (JsonException exception)
        {
            model.StatusMessage = "The package could not be read as a JSON outline package, so nothing was previewed.";
            model.TechnicalDetail = exception.Message;
            return model;
        }

        // Happens when the whole text is the JSON literal null.
        if (package is null)
        {
            model.StatusMessage = "The package is empty.";
            return model;
        }

        var title = package.Project.Title.Trim();
        var unresolved = ImportRepository.GetUnresolvedWarnings(package);
        // Alias targets are checked against both Name and DisplayName of the same kind, so a
        // character alias never counts as resolved by a location name.
        var aliasWarnings = AliasWarnings("Character", package.Aliases.Characters, package.Characters.SelectMany(x => new[] { x.Name, x.DisplayName }))
            .Concat(AliasWarnings("Location", package.Aliases.Locations, package.Locations.SelectMany(x => new[] { x.Name, x.DisplayName })))
            .ToList();
        // An empty title skips the database lookup; Validate already reports the missing title as
        // an error.
        var hasDuplicateTitle = title.Length > 0 && await imports.ProjectTitleExistsAsync(title);

        // Books and chapters are sorted for display only. OrderBy is stable, so items sharing an
        // order keep their package order. Each Pick keeps the unresolved messages with one prefix
        // and strips that prefix; messages matching no prefix still appear in
        // Validation.UnresolvedReferences.
        model.Preview = new ImportPreview
        {
            Package = package,
            HasDuplicateProjectTitle = hasDuplicateTitle,
            DuplicateImportProjectTitle = hasDuplicateTitle ? title : null,
            Validation = Validate(package, unresolved, aliasWarnings),
            BookPreviews = package.Books.OrderBy(x => x.SeriesOrder)
                .Select(book => new ImportBookPreview
                {
                    Book = book,
                    ChapterPreviews = book.Chapters.OrderBy(x => x.Order).Select(chapter => new ImportChapterPreview { Chapter = chapter }).ToList()
                })
                .ToList(),
            UnmatchedPovNames = Pick(unresolved, "Unmatched POV character: "),
            UnmatchedLocationNames = Pick(unresolved, "Unmatched scene location: "),
            UnmatchedSceneCharacterNames = Pick(unresolved, "Unmatched scene character: "),
            UnresolvedThreadEventReferences = Pick(unresolved, "Unresolved thread event scene reference: "),
            UnresolvedAssetReferences = Pick(unresolved, "Unresolved asset state scene reference: ").Concat(Pick(unresolved, "Unresolved asset event scene reference: ")).ToList(),
            UnmatchedAssetOwnerNames = Pick(unresolved, "Unmatched asset character: "),
            UnmatchedAssetLocationNames = Pick(unresolved, "Unmatched asset location: "),
            UnresolvedSceneDependencyReferences = Pick(unresolved, "Unresolved scene dependency reference: "),
            AliasWarnings = aliasWarnings,
            AutoCorrections = corrections,
            SkippedItems = ImportRepository.GetSkippedOptionalFields(package)
        };
        // Valid means no errors; warnings alone leave the package valid.
        model.StatusMessage = model.Preview.Validation.IsValid
            ? "The package is valid. Check the preview, then import it or do a dry run."
            : "The package has errors and cannot be imported until they are mended.";
        return model;
    }

    /// <summary>
    /// Reruns the preview from the current file or text rather than trusting an earlier one, so
    /// what is written is exactly what was just checked.
    /// </summary>
    public async Task<ImportResult> ImportAsync(ImportIndexViewModel model)
    {
        var preview = (await PreviewAsync(model)).Preview;
        // With no package, the message and detail left by PreviewAsync are passed on unchanged.
        if (preview?.Package is not { } package)
        {
            return new ImportResult { Message = model.StatusMessage ?? string.Empty, TechnicalDetail = model.TechnicalDetail ?? string.Empty };
        }

        // The message names the first unmet condition in this order: errors, unacknowledged
        // warnings, a duplicate title without permission, and otherwise a missing confirmation.
        // IsDryRun mirrors the request, so a blocked dry run is still labelled as one.
        if (!model.CanImport)
        {
            return Expected(preview) with
            {
                IsDryRun = model.DryRun,
                Message = !preview.Validation.IsValid ? "The package has errors, so it cannot be imported."
                    : preview.Validation.Warnings.Any() && !model.AcknowledgeWarnings ? "Acknowledge the warnings before importing."
                    : preview.HasDuplicateProjectTitle && !model.AllowDuplicateProjectTitle ? $"A project titled \"{preview.DuplicateImportProjectTitle}\" already exists: allow the duplicate title to import it."
                    : "Confirm the import first."
            };
        }

        // A dry run is reached only after the gate passes, so its counts are what a real import
        // with the same settings would report.
        if (model.DryRun)
        {
            return Expected(preview) with { Succeeded = true, IsDryRun = true, Message = "Dry run: the package passed the checks. Nothing was written." };
        }

        try
        {
            // Created counts come from the repository's own result; only the error, warning and
            // correction figures are overlaid from the preview.
            return await imports.ImportAsync(package, package.Project.Title) with
            {
                ErrorCount = preview.ErrorCount,
                WarningCount = preview.WarningCount,
                AutoCorrectionCount = preview.AutoCorrectionCount,
                AutoCorrections = preview.AutoCorrections.Concat(preview.Validation.AutoCorrections).ToList()
            };
        }
        catch (Exception exception) when (exception is DbException or InvalidOperationException)
        {
            // Only database errors and InvalidOperationException are turned into a result here;
            // any other exception propagates to the caller. Counts come from the preview, not from
            // the failed write.
            return Expected(preview) with { Message = "The import failed and was rolled back: nothing was written.", TechnicalDetail = exception.Message };
        }
    }

    /// <summary>
    /// Builds the same checks as the preview into plain text. When the preview fails, it holds only
    /// the status message and technical detail.
    /// </summary>
    public async Task<string> BuildValidationReportAsync(ImportIndexViewModel model)
    {
        var report = new StringBuilder("PlotLine import validation report").AppendLine().AppendLine();
        if ((await PreviewAsync(model)).Preview is not { Package: { } package } preview)
        {
            return report.AppendLine(model.StatusMessage).AppendLine(model.TechnicalDetail).ToString();
        }

        report.AppendLine($"Project: {package.Project.Title}")
            .AppendLine($"Package: version {package.PackageVersion}, {package.Source}, created {package.CreatedDate} by {package.CreatedBy}")
            .AppendLine($"Result: {(preview.Validation.IsValid ? "valid" : "not valid")}, {preview.ErrorCount} errors, {preview.WarningCount} warnings")
            .AppendLine(preview.HasDuplicateProjectTitle ? $"A project titled \"{preview.DuplicateImportProjectTitle}\" already exists." : "No project has this title yet.")
            .AppendLine($"Holds: {preview.BookCount} books, {preview.ChapterCount} chapters, {preview.SceneCount} scenes, {preview.CharacterCount} characters, "
                + $"{preview.LocationCount} locations, {preview.SceneCharacterAppearanceCount} scene appearances, {preview.PlotLineCount} plot lines, "
                + $"{preview.PlotThreadCount} plot threads, {preview.ThreadEventCount} thread events, {preview.StoryAssetCount} story assets, "
                + $"{preview.AssetStateCount} asset states, {preview.AssetEventCount} asset events, {preview.AssetCustodyCount} custody events, "
                + $"{preview.SceneDependencyCount} scene dependencies");
        // Each section prints under its heading; DefaultIfEmpty writes one "(none)" line for an
        // empty section, so every heading always appears.
        foreach (var (heading, items) in new (string, IEnumerable<string>)[]
                 {
                     ("Errors", preview.Validation.Errors),
                     ("Warnings", preview.Validation.Warnings),
                     ("Auto-corrections", preview.AutoCorrections.Concat(preview.Validation.AutoCorrections)),
                     ("Skipped or kept as text", preview.SkippedItems.Concat(preview.Validation.SkippedItems)),
                     ("Unresolved references", preview.Validation.UnresolvedReferences)
                 })
        {
            report.AppendLine().AppendLine(heading);
            foreach (var item in items.DefaultIfEmpty("(none)"))
            {
                report.AppendLine($"- {item}");
            }
        }

        return report.ToString();
    }

    /// <summary>
    /// Titles are required; everything the import skips or keeps as text is reported, and only
    /// errors make the package invalid. Unresolved references and aliases that lead nowhere are
    /// warnings, so importing with them needs AcknowledgeWarnings.
    /// </summary>
    private static ImportValidationResult Validate(PlotLineImportPackage package, IReadOnlyList<string> unresolved, IReadOnlyList<string> aliasWarnings)
    {
        var validation = new ImportValidationResult();
        // Only missing titles add errors in this method, and only errors make the package invalid.
        RequireTitle(validation, package.Project.Title, "The project (project.title)");
        // Labels use series and chapter orders, so two books with the same order give identical
        // labels; this warning is what tells them apart.
        WarnRepeats(validation, package.Books.Select(x => x.SeriesOrder), "Books share series order");
        foreach (var book in package.Books)
        {
            RequireTitle(validation, book.Title, $"Book {book.SeriesOrder}");
            WarnRepeats(validation, book.Chapters.Select(x => x.Order), $"Book {book.SeriesOrder}: chapters share order");
            foreach (var chapter in book.Chapters)
            {
                RequireTitle(validation, chapter.Title, $"Book {book.SeriesOrder} chapter {chapter.Order}");
                WarnRepeats(validation, chapter.Scenes.Select(x => x.Order), $"Book {book.SeriesOrder} chapter {chapter.Order}: scenes share order");
                foreach (var scene in chapter.Scenes)
                {
                    RequireTitle(validation, scene.Title, $"Book {book.SeriesOrder} chapter {chapter.Order} scene {scene.Order}");
                }
            }
        }

        // Nameless items are listed once each, so two nameless characters give two identical
        // lines. They are reported as skipped, never as errors.
        var unnamed = package.Characters.Select(x => ("Character", x.Name))
            .Concat(package.Locations.Select(x => ("Location", x.Name)))
            .Concat(package.PlotLines.Select(x => ("Plot line", x.Name)))
            .Concat(package.PlotLines.SelectMany(x => x.Threads).Select(x => ("Plot thread", x.Name)))
            .Concat(package.StoryAssets.Select(x => ("Story asset", x.Name)));
        foreach (var (kind, name) in unnamed.Where(x => string.IsNullOrWhiteSpace(x.Name)))
        {
            validation.SkippedItems.Add($"{kind} without a name: skipped with everything under it.");
        }

        validation.Warnings.AddRange(aliasWarnings);
        validation.UnresolvedReferences.AddRange(unresolved);
        // Adds one summary warning however many references fail, so three unresolved references
        // add one warning, while the three entries go to UnresolvedReferences.
        if (unresolved.Count > 0)
        {
            validation.Warnings.Add($"References that do not resolve: {unresolved.Count}. They are kept as text or left out (see the unresolved references).");
        }

        return validation;
    }

    private static void RequireTitle(ImportValidationResult validation, string? title, string what)
    {
        if (string.IsNullOrWhiteSpace(title))
        {
            validation.Errors.Add($"{what} has no title.");
        }
    }

    /// <summary>
    /// Scenes are referred to by their book, chapter and scene orders; with a repeated order only the
    /// last of them can be referred to.
    /// </summary>
    private static void WarnRepeats(ImportValidationResult validation, IEnumerable<int> orders, string what)
    {
        // Orders 1, 2, 2, 3, 3, 3 give two warnings, one for 2 and one for 3, in order of first
        // appearance.
        foreach (var order in orders.GroupBy(x => x).Where(x => x.Count() > 1))
        {
            validation.Warnings.Add($"{what} {order.Key}.");
        }
    }

    private static IEnumerable<string> AliasWarnings(string kind, Dictionary<string, string>? aliases, IEnumerable<string?> names)
    {
        // Names are trimmed and compared case-insensitively, so an alias pointing to " the captain
        // " matches a character named "The Captain". A null alias value becomes empty and never
        // matches, because blank names were filtered out. Alias keys are not checked.
        var known = names.Where(x => !string.IsNullOrWhiteSpace(x)).Select(x => x!.Trim()).ToHashSet(StringComparer.OrdinalIgnoreCase);
        return (aliases ?? new Dictionary<string, string>())
            .Where(alias => !known.Contains((alias.Value ?? string.Empty).Trim()))
            .Select(alias => $"{kind} alias \"{alias.Key}\" points to \"{alias.Value}\", which the package does not hold.");
    }

    /// <summary>
    /// An entry "Unmatched POV character: Narrator" with that prefix yields "Narrator"; the
    /// comparison is ordinal and case-sensitive.
    /// </summary>
    private static IReadOnlyList<string> Pick(IReadOnlyList<string> warnings, string prefix) =>
        warnings.Where(x => x.StartsWith(prefix, StringComparison.Ordinal)).Select(x => x[prefix.Length..]).ToList();

    /// <summary>
    /// Lists each importance that the converter changed on reading: a label, a numeric string, a
    /// number outside 1-10, or anything it cannot read (which leaves the importance empty).
    /// </summary>
    private static void FindImportanceCorrections(JsonElement element, string path, List<string> corrections)
    {
        // Array items get indexed paths such as package.books[0]. The check below then returns,
        // because an array is not an object.
        if (element.ValueKind == JsonValueKind.Array)
        {
            var index = 0;
            foreach (var item in element.EnumerateArray())
            {
                FindImportanceCorrections(item, $"{path}[{index++}]", corrections);
            }
        }

        if (element.ValueKind != JsonValueKind.Object)
        {
            return;
        }

        foreach (var property in element.EnumerateObject())
        {
            var propertyPath = $"{path}.{property.Name}";
            var value = property.Value;
            // The property name is matched case-insensitively. Null is skipped, and so are whole
            // numbers from 1 to 10. A value such as 5.0 fails TryGetInt32 and is therefore listed
            // even though it may read back as 5.
            if (string.Equals(property.Name, "importance", StringComparison.OrdinalIgnoreCase)
                && value.ValueKind != JsonValueKind.Null
                && !(value.ValueKind == JsonValueKind.Number && value.TryGetInt32(out var number) && number is >= 1 and <= 10))
            {
                // Re-reads the single raw value with the shared converter, so the reported result
                // matches what deserialization stored in the package.
                var read = JsonSerializer.Deserialize<int?>(value.GetRawText(), ImportanceOptions);
                corrections.Add($"{propertyPath}: {value.GetRawText()} read as {read?.ToString() ?? "no importance"}.");
            }

            // Recursion continues into every property value, including importance itself; scalars
            // stop at the object check above.
            FindImportanceCorrections(value, propertyPath, corrections);
        }
    }

    /// <summary>
    /// What the import would create, from the preview's counts: everything in the package, less the
    /// scene references, owners and dependencies that do not resolve.
    /// </summary>
    private static ImportResult Expected(ImportPreview preview) => new()
    {
        ProjectName = preview.Package!.Project.Title.Trim(),
        BooksCreated = preview.BookCount,
        ChaptersCreated = preview.ChapterCount,
        ScenesCreated = preview.SceneCount,
        CharactersCreated = preview.CharacterCount,
        LocationsCreated = preview.LocationCount,
        SceneCharacterAppearancesCreated = preview.SceneCharacterAppearanceCount,
        PlotLinesCreated = preview.PlotLineCount,
        PlotThreadsCreated = preview.PlotThreadCount,
        ThreadEventsCreated = preview.ResolvedThreadEventCount,
        StoryAssetsCreated = preview.StoryAssetCount,
        AssetStatesCreated = preview.ResolvedAssetStateCount,
        AssetEventsCreated = preview.ResolvedAssetEventCount,
        AssetCustodyEventsCreated = preview.ResolvedAssetCustodyCount,
        SceneDependenciesCreated = preview.ResolvedSceneDependencyCount,
        ErrorCount = preview.ErrorCount,
        WarningCount = preview.WarningCount,
        AutoCorrectionCount = preview.AutoCorrectionCount,
        SkippedItemCount = preview.SkippedItemCount,
        UnresolvedReferenceCount = preview.UnresolvedReferenceCount,
        AutoCorrections = preview.AutoCorrections.Concat(preview.Validation.AutoCorrections).ToList(),
        SkippedOptionalFields = preview.SkippedItems,
        UnresolvedWarnings = preview.Validation.UnresolvedReferences
    };
}
