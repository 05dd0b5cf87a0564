/*
 * Confirms that the error page shows its generic message when it is requested directly.
 */
namespace PlotLine.Tests;

[Collection(nameof(PlotLineApp))]
public sealed class HomeTests(PlotLineApp app)
{
    [Fact]
    public async Task TheErrorPageExplainsThatSomethingWentWrong()
    {
        Assert.Contains("Something went wrong", await app.Browser().GetStringAsync("/Home/Error"));
    }
}
