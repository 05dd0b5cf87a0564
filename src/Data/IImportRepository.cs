/*
 * Declares a project title existence check and an import of a package under a caller-supplied
 * project title.
 */
using System.Threading.Tasks;
using PlotLine.Models;

namespace PlotLine.Data;

public interface IImportRepository
{
    Task<bool> ProjectTitleExistsAsync(string projectTitle);
    Task<ImportResult> ImportAsync(PlotLineImportPackage package, string importedProjectTitle);
}
