/*
 * Declares import steps over one view model: preview, import into a result, and building a
 * validation report as a string.
 */
using PlotLine.Models;
using PlotLine.ViewModels;

namespace PlotLine.Services;

public interface IImportService
{
    Task<ImportIndexViewModel> PreviewAsync(ImportIndexViewModel model);
    Task<ImportResult> ImportAsync(ImportIndexViewModel model);
    Task<string> BuildValidationReportAsync(ImportIndexViewModel model);
}
