/*
 * Checks the help system through rendered pages: the help attributes and script on the home page,
 * the drawer fragment for a key, and the diagnostics index and article views. The last test points
 * a separate host at a temporary content root that holds one bare article.
 */
using System.Net;
using Microsoft.AspNetCore.Hosting;

namespace PlotLine.Tests;

[Collection(nameof(PlotLineApp))]
public sealed class HelpTests(PlotLineApp app)
{
    [Fact]
    public async Task AnAreasMainPageHasAHelpIconWithItsTooltipText()
    {
        var page = await app.Browser().GetStringAsync("/");

        // The help key, summary and micro text are emitted as data attributes, and the page loads
        // js/help.js with them.
        Assert.Contains("data-help-key=\"projects\"", page);
        Assert.Contains("data-help-summary=\"A project holds a whole series: its books, characters, places and plot.\"", page);
        Assert.Contains("data-help-micro=\"Each project is one series.\"", page);
        Assert.Contains("js/help.js", page);
    }

    [Fact]
    public async Task TheDrawerRendersTheArticleWithRelatedArticlesOrSaysNoneExists()
    {
        var client = app.Browser();

        var drawer = await client.GetStringAsync("/HelpDiagnostics/Drawer?key=plot-lines");
        Assert.Contains("<strong>plot line</strong>", drawer);
        Assert.Contains("data-help-key=\"plot-threads\"", drawer);
        // The drawer is a fragment rather than a full page, so no html element may appear in it.
        Assert.DoesNotContain("<html", drawer);

        Assert.Contains("No help article exists for \"no-such-feature\".", await client.GetStringAsync("/HelpDiagnostics/Drawer?key=no-such-feature"));
    }

    [Fact]
    public async Task DiagnosticsListEachArticleAndOneParsedArticle()
    {
        var client = app.Browser();

        var index = await client.GetStringAsync("/HelpDiagnostics");
        Assert.Contains("invalid", index);
        Assert.Contains("href=\"/HelpDiagnostics/Article?path=scenarios.md\"", index);

        var article = await client.GetStringAsync("/HelpDiagnostics/Article?path=scenarios.md");
        Assert.Contains("<h1>Scenarios</h1>", article);
        // The article body is shown with its Markdown asterisks left in place.
        Assert.Contains("A **scenario** is a what-if copy", article);
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync("/HelpDiagnostics/Article?path=missing.md")).StatusCode);
    }

    [Fact]
    public async Task AnArticleWithoutFrontMatterIsListedAsInvalid()
    {
        var root = Directory.CreateTempSubdirectory("plotline-help").FullName;
        Directory.CreateDirectory(Path.Combine(root, "Help", "Articles"));
        File.WriteAllText(Path.Combine(root, "Help", "Articles", "bare.md"), "# Just a heading\n");
        // WithWebHostBuilder makes a separate host whose content root holds only bare.md, so the
        // diagnostics counts cover that one file. Disposing the factory shuts that host down.
        using var factory = app.WithWebHostBuilder(builder => builder.UseContentRoot(root));

        var index = await factory.CreateClient().GetStringAsync("/HelpDiagnostics");

        Assert.Contains("1 articles: 0 valid, 1 invalid.", index);
        // The single file produces three errors, and the page joins them with "; ".
        Assert.Contains("Front matter is missing.; Title is required.; ContextKey is required.", index);
    }
}
