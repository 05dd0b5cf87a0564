/*
 * Holds help data for three views: a diagnostics list with coverage items and totals, one article
 * for inspection, and a drawer showing an article's rendered HTML, related articles and the
 * requested context key.
 */
using Microsoft.AspNetCore.Mvc.Rendering;
using PlotLine.Models;

namespace PlotLine.ViewModels;

public sealed class HelpDiagnosticsViewModel
{
    public IReadOnlyList<HelpArticle> Articles { get; set; } = [];

    public IReadOnlyList<HelpCoverageItem> Coverage { get; set; } = [];

    /// <summary>
    /// These totals are recounted from Articles on every read, and nothing is cached.
    /// </summary>
    public int TotalArticles => this.Articles.Count;

    public int TotalValidArticles => this.Articles.Count(x => x.IsValid);

    public int TotalInvalidArticles => this.Articles.Count(x => x.IsValid is false);
}

public sealed class HelpArticleDiagnosticViewModel
{
    public HelpArticle Article { get; set; } = new();
}

public sealed class HelpDrawerArticleViewModel
{
    public HelpArticle? Article { get; set; }

    public string RenderedHtml { get; set; } = string.Empty;

    public IReadOnlyList<HelpArticle> RelatedArticles { get; set; } = [];

    public string RequestedContextKey { get; set; } = string.Empty;
}
