using PlotLine.Models;

namespace PlotLine.Services;

/// <summary>
/// Help articles read from the Markdown files under Help/Articles.
/// </summary>
public interface IHelpService
{
    IReadOnlyList<HelpArticle> GetAllArticles();
    HelpArticle? GetByContextKey(string contextKey);
    HelpArticle? GetByRelativePath(string relativePath);
    IReadOnlyList<HelpArticle> GetRelatedArticles(HelpArticle article, int maxItems = 5);
    IReadOnlyList<HelpCoverageItem> GetCoverage();
}
