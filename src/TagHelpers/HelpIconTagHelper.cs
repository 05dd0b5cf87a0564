/*
 * Turns a help-icon element that carries a key attribute into a span wrapping a "?" button, with
 * data attributes filled from the help article looked up by that key. Each text falls back to
 * fixed wording when the article is missing or that field is blank, and elements without a key
 * attribute are not matched.
 */
using Microsoft.AspNetCore.Razor.TagHelpers;
using PlotLine.Services;
using System.Net;

namespace PlotLine.TagHelpers;

[HtmlTargetElement("help-icon", Attributes = "key")]
public sealed class HelpIconTagHelper : TagHelper
{
    private readonly IHelpService help;

    public HelpIconTagHelper(IHelpService help)
    {
        this.help = help;
        this.Key = string.Empty;
    }

    public string Key { get; set; }

    public override void Process(TagHelperContext context, TagHelperOutput output)
    {
        // article may be null; each field is tested separately, so an article with only a title
        // still gets fallback summary and micro text.
        var article = this.help.GetByContextKey(this.Key);
        var micro = string.IsNullOrWhiteSpace(article?.Micro)
            ? "Help article not found."
            : article.Micro;

        var quickTitle = string.IsNullOrWhiteSpace(article?.QuickTitle)
            ? "Help unavailable"
            : article.QuickTitle;

        var quickSummary = string.IsNullOrWhiteSpace(article?.QuickSummary)
            ? "Help content has not yet been written for this feature."
            : article.QuickSummary;

        output.TagName = "span";
        output.TagMode = TagMode.StartTagAndEndTag;
        output.Attributes.SetAttribute("class", "plotweaver-help-icon-wrapper");
        output.Attributes.SetAttribute("data-help-icon", "true");
        output.Attributes.SetAttribute("data-help-key", this.Key);
        output.Attributes.SetAttribute("data-help-title", quickTitle);
        output.Attributes.SetAttribute("data-help-summary", quickSummary);

        // SetHtmlContent writes this markup unencoded, so the title and micro text are
        // HTML-encoded by hand before going into attributes; the SetAttribute values above are
        // encoded by the output itself.
        output.Content.SetHtmlContent(
            $"""
            <button type="button"
                    class="plotweaver-help-icon"
                    aria-label="Help: {WebUtility.HtmlEncode(quickTitle)}"
                    data-help-tooltip="true"
                    data-help-micro="{WebUtility.HtmlEncode(micro)}">?</button>
            """);
    }
}
