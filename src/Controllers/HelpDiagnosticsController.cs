/*
 * Backs the help diagnostics pages and the help drawer. IHelpService finds articles and
 * IHelpMarkdownRenderer turns an article's markdown into HTML. Article answers 404 for an unknown
 * relative path.
 */
using Microsoft.AspNetCore.Mvc;
using PlotLine.Services;
using PlotLine.ViewModels;

namespace PlotLine.Controllers;

public sealed class HelpDiagnosticsController(IHelpService help, IHelpMarkdownRenderer markdown) : Controller
{
    public IActionResult Index()
    {
        return View(new HelpDiagnosticsViewModel { Articles = help.GetAllArticles(), Coverage = help.GetCoverage() });
    }

    public IActionResult Article(string path)
    {
        var article = help.GetByRelativePath(path);
        return article is null ? NotFound() : View(new HelpArticleDiagnosticViewModel { Article = article });
    }

    /// <summary>
    /// The help drawer's content for a help icon's key. An unknown key still renders, saying that
    /// no article exists.
    /// </summary>
    public IActionResult Drawer(string key)
    {
        var article = help.GetByContextKey(key);
        // With no article the drawer gets empty HTML and an empty related list, and a null key is
        // shown as an empty string, so the partial never sees null in those three members.
        return PartialView("_HelpDrawer", new HelpDrawerArticleViewModel
        {
            Article = article,
            RenderedHtml = article is null ? string.Empty : markdown.Render(article.MarkdownContent),
            RelatedArticles = article is null ? [] : help.GetRelatedArticles(article),
            RequestedContextKey = key ?? string.Empty
        });
    }
}
