/*
 * Turns Markdown text into HTML with Markdig's default pipeline.
 */
using Markdig;

namespace PlotLine.Services;

public sealed class HelpMarkdownRenderer : IHelpMarkdownRenderer
{
    public string Render(string markdown) => Markdown.ToHtml(markdown);
}
