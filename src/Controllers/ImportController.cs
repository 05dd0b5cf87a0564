using System.Text;
using Microsoft.AspNetCore.Mvc;
using PlotLine.Services;
using PlotLine.ViewModels;

namespace PlotLine.Controllers;

/// <summary>
/// The JSON import page: a package is uploaded or pasted, previewed, then imported (or dry-run)
/// from the same form; the import's result is shown on the page as ViewData["ImportResult"].
/// </summary>
public sealed class ImportController(IImportService imports) : Controller
{
    public IActionResult Index() => View(new ImportIndexViewModel());

    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> Preview(ImportIndexViewModel model) => View("Index", await imports.PreviewAsync(model));

    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> Import(ImportIndexViewModel model)
    {
        ViewData["ImportResult"] = await imports.ImportAsync(model);
        return View("Index", model);
    }

    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> ValidationReport(ImportIndexViewModel model) =>
        File(Encoding.UTF8.GetBytes(await imports.BuildValidationReportAsync(model)), "text/plain", "import-validation-report.txt");
}
