namespace PlotLine.Services;

/// <summary>
/// Turns a help article's Markdown into HTML for the help drawer.
/// </summary>
public interface IHelpMarkdownRenderer
{
    string Render(string markdown);
}
