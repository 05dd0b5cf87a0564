using PlotLine.Data;
using PlotLine.Models;
using PlotLine.ViewModels;

namespace PlotLine.Services;

/// <summary>
/// JSON package import. The methods are completed with the Import work.
/// </summary>
public sealed class ImportService(IImportRepository imports) : IImportService
{
    public Task<ImportIndexViewModel> PreviewAsync(ImportIndexViewModel model) => throw new NotImplementedException();
    public Task<ImportResult> ImportAsync(ImportIndexViewModel model) => throw new NotImplementedException();
    public Task<string> BuildValidationReportAsync(ImportIndexViewModel model) => throw new NotImplementedException();
}
