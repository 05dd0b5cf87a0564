/*
 * Turns export packets loaded from the export repository into downloadable documents in Markdown,
 * plain text or HTML. Each public Export method fetches one kind of packet and passes it to Render
 * with a fixed file-name slug. Render then picks the output format from the caller's format
 * string. Markdown and text share one section writer, AppendPacket, which walks the packet's
 * headers and lists in a fixed order and leaves out empty lists. HTML is built by rendering
 * Markdown first and converting it line by line, and the class keeps no state beyond the
 * repository.
 */
using PlotLine.Data;
using PlotLine.Models;
using System.Net;
using System.Text;

namespace PlotLine.Services;

public sealed class ExportService : IExportService
{
    private readonly IExportRepository exports;

    public ExportService(IExportRepository exports)
        => this.exports = exports;

    /// <summary>
    /// Returns the download name, the MIME type with charset and the whole body as one string. The
    /// name is the slug plus the chosen extension, so "md" gives story-bible.md.
    /// </summary>
    public async Task<(string FileName, string ContentType, string Content)> ExportStoryBibleAsync(
        int projectId,
        string format)
    {
        ExportPacket packet = await exports.GetStoryBibleAsync(projectId);
        return Render(packet, "story-bible", format);
    }

    public async Task<(string FileName, string ContentType, string Content)> ExportNarrativeTimelineAsync(
        int projectId,
        string format)
    {
        ExportPacket packet = await exports.GetNarrativeTimelineAsync(projectId);
        return Render(packet, "narrative-timeline", format);
    }

    public async Task<(string FileName, string ContentType, string Content)> ExportCharacterReferenceAsync(
        int characterId,
        string format)
    {
        ExportPacket packet = await exports.GetCharacterReferenceAsync(characterId);
        return Render(packet, "character-reference", format);
    }

    public async Task<(string FileName, string ContentType, string Content)> ExportSceneBriefAsync(
        int sceneId,
        string format)
    {
        ExportPacket packet = await exports.GetSceneBriefAsync(sceneId);
        return Render(packet, "scene-brief", format);
    }

    public async Task<(string FileName, string ContentType, string Content)> ExportChapterBriefAsync(
        int chapterId,
        string format)
    {
        ExportPacket packet = await exports.GetChapterBriefAsync(chapterId);
        return Render(packet, "chapter-brief", format);
    }

    /// <summary>
    /// The downloaded file is named writing-session-brief with the format's extension, for example
    /// writing-session-brief.txt.
    /// </summary>
    public async Task<(string FileName, string ContentType, string Content)> ExportWriterSessionBriefAsync(
        int sceneId,
        string format)
    {
        ExportPacket packet = await exports.GetWriterSessionBriefAsync(sceneId);
        return Render(packet, "writing-session-brief", format);
    }

    public async Task<(string FileName, string ContentType, string Content)> ExportResearchPackAsync(
        int projectId,
        string format)
    {
        ExportPacket packet = await exports.GetResearchPackAsync(projectId);
        return Render(packet, "research-pack", format);
    }

    /// <summary>
    /// The query only shapes what the repository returns; the file name is always search-results
    /// plus the extension, whatever was searched.
    /// </summary>
    public async Task<(string FileName, string ContentType, string Content)> ExportSearchResultsAsync(
        int projectId,
        string query,
        string format)
    {
        ExportPacket packet = await exports.GetSearchResultsAsync(projectId, query);
        return Render(packet, "search-results", format);
    }

    private static (string FileName, string ContentType, string Content) Render(
        ExportPacket packet,
        string slug,
        string format)
    {
        // A null, empty or whitespace format means HTML; anything else is trimmed and lower-cased
        // invariantly, so " MD " becomes "md".
        string normalized =
            string.IsNullOrWhiteSpace(format)
                ? "html"
                : format.Trim().ToLowerInvariant();

        // Any value that is not one of the four Markdown or text spellings falls to the HTML
        // branch, so "pdf" still yields search-results.html rather than an error.
        return normalized switch
        {
            "markdown" or "md" =>
                (slug + ".md", "text/markdown; charset=utf-8", RenderMarkdown(packet)),

            "text" or "txt" =>
                (slug + ".txt", "text/plain; charset=utf-8", RenderText(packet)),

            _ =>
                (slug + ".html", "text/html; charset=utf-8", RenderHtml(packet))
        };
    }

    /// <summary>
    /// RenderHtml is built on this output, so any change to the Markdown layout also changes the
    /// HTML export.
    /// </summary>
    private static string RenderMarkdown(ExportPacket packet)
    {
        StringBuilder builder = new();
        builder.AppendLine($"# {packet.Title}");
        builder.AppendLine();
        AppendPacket(builder, packet, markdown: true);
        return builder.ToString();
    }

    private static string RenderText(ExportPacket packet)
    {
        StringBuilder builder = new();
        builder.AppendLine(packet.Title);
        // Underlines the title with one '=' per character, so the title "Atlas" gets "=====".
        builder.AppendLine(new string('=', packet.Title.Length));
        builder.AppendLine();
        AppendPacket(builder, packet, markdown: false);
        return builder.ToString();
    }

    private static string RenderHtml(ExportPacket packet)
    {
        // AppendLine writes Environment.NewLine, so on a "\r\n" platform each piece keeps a
        // trailing '\r' after this split; the TrimEnd below strips it.
        string[] lines = RenderMarkdown(packet).Split('\n');
        IEnumerable<string> htmlLines =
            lines.Select(line =>
            {
                // HtmlEncode leaves '#', '-' and spaces unchanged, so the prefix checks below
                // still match after encoding while any '<' or '&' in user text is escaped.
                string encoded = WebUtility.HtmlEncode(line.TrimEnd());
                // The space after the hashes separates the levels: "### Summary" becomes
                // <h3>Summary</h3>, and "## " cannot match it because its third character is '#'.
                if (encoded.StartsWith("### "))
                {
                    return "<h3>" + encoded[4..] + "</h3>";
                }
                if (encoded.StartsWith("## "))
                {
                    return "<h2>" + encoded[3..] + "</h2>";
                }
                if (encoded.StartsWith("# "))
                {
                    return "<h1>" + encoded[2..] + "</h1>";
                }
                // Only lines that begin exactly with "- " become list items. Indented follow-on
                // lines such as "  POV: ..." keep their leading spaces and become paragraphs.
                if (encoded.StartsWith("- "))
                {
                    return "<li>" + encoded[2..] + "</li>";
                }
                // Blank lines become empty strings rather than empty paragraphs, so they add only
                // line breaks to the body.
                return string.IsNullOrWhiteSpace(encoded) ? "" : "<p>" + encoded + "</p>";
            });

        // Only the title and body come from the packet; the title is encoded separately for the
        // head, and the body lines are joined with Environment.NewLine.
        return
            "<!doctype html>\n" +
            "<html lang=\"en\">\n" +
            "<head>\n" +
            "  <meta charset=\"utf-8\" />\n" +
            $"  <title>{WebUtility.HtmlEncode(packet.Title)}</title>\n" +
            "  <style>\n" +
            "    body { font-family: Georgia, 'Times New Roman', serif; line-height: 1.55; max-width: 920px; margin: 32px auto; padding: 0 24px; color: #24201a; }\n" +
            "    h1, h2, h3 { font-family: Arial, sans-serif; line-height: 1.2; }\n" +
            "    h1 { border-bottom: 2px solid #d8d0c2; padding-bottom: 12px; }\n" +
            "    h2 { margin-top: 32px; border-bottom: 1px solid #e6dfd2; padding-bottom: 6px; }\n" +
            "    li { margin: 5px 0; }\n" +
            "    @media print { body { margin: 0; max-width: none; } a { color: inherit; } }\n" +
            "  </style>\n" +
            "</head>\n" +
            "<body>\n" +
            string.Join(Environment.NewLine, htmlLines) +
            "\n</body>\n" +
            "</html>";
    }

    /// <summary>
    /// Sections appear in this fixed order: scene header, chapter header and character first, then
    /// the list sections. Every list writer returns early on an empty list, so a packet shows only
    /// the parts its export filled.
    /// </summary>
    private static void AppendPacket(StringBuilder builder, ExportPacket packet, bool markdown)
    {
        if (packet.SceneHeader != null)
        {
            AppendSceneHeader(builder, packet.SceneHeader, markdown);
        }
        if (packet.ChapterHeader != null)
        {
            AppendChapterHeader(builder, packet.ChapterHeader, markdown);
        }
        // AppendCharacter relies on this null check, since it reads packet.Character with the
        // null-forgiving operator.
        if (packet.Character != null)
        {
            AppendCharacter(builder, packet);
        }
        AppendTimeline(builder, packet.Timeline, markdown);
        // The writers called without the markdown flag emit "## " headings in both Markdown and
        // text output.
        AppendCharacters(builder, packet.Characters);
        AppendThreads(builder, packet.PlotThreads);
        AppendAssets(builder, packet.Assets);
        AppendRelationships(builder, packet.Relationships);
        AppendLocations(builder, packet.Locations);
        AppendItems(builder, "Brief Details", packet.Items, markdown);
        AppendResearch(builder, packet.ResearchItems, markdown);
        AppendSearch(builder, packet.SearchResults, markdown);
        AppendAttention(builder, packet.OpenQuestions);
        AppendRevision(builder, packet.RevisionItems);
    }

    /// <summary>
    /// In Markdown this writes the hashes and text followed by a blank line; in text it writes the
    /// text underlined with dashes of equal length, so "Timeline Summary" gets 16 dashes. Every
    /// caller in this class uses the default level 2.
    /// </summary>
    private static void Heading(StringBuilder builder, string text, bool markdown, int level = 2)
    {
        builder.AppendLine(markdown ? new string('#', level) + " " + text : text);
        builder.AppendLine(markdown ? "" : new string('-', text.Length));
    }

    private static void AppendSceneHeader(StringBuilder builder, ExportSceneBriefHeader scene, bool markdown)
    {
        // The heading joins book, chapter number, scene number and title, for example "Book /
        // Chapter 3 / Scene 2: Arrival".
        Heading(builder, $"{scene.BookTitle} / Chapter {scene.ChapterNumber} / Scene {scene.SceneNumber}: {scene.SceneTitle}", markdown);
        // A missing POV character or location prints "Not set" instead of an empty value.
        builder.AppendLine($"- POV: {scene.PovCharacterName ?? "Not set"}");
        builder.AppendLine($"- Location: {scene.LocationPath ?? "Not set"}");
        builder.AppendLine($"- Time: {scene.TimeLabel}");
        builder.AppendLine($"- Revision: {scene.RevisionStatusName}");
        builder.AppendLine($"- Draft status: {scene.DraftStatus}");
        // The priority and blocked lines appear only when set, so an unblocked scene with no
        // priority lists five bullet lines.
        if (scene.Priority.HasValue)
        {
            builder.AppendLine($"- Priority: {scene.Priority}");
        }
        if (scene.IsBlocked)
        {
            builder.AppendLine($"- Blocked: {scene.BlockedReason}");
        }
        AppendBlock(builder, "Summary", scene.Summary, markdown);
        AppendBlock(builder, "Purpose", scene.ScenePurposeNotes, markdown);
        AppendBlock(builder, "Outcome", scene.SceneOutcomeNotes, markdown);
    }

    private static void AppendChapterHeader(StringBuilder builder, ExportChapterBriefHeader chapter, bool markdown)
    {
        Heading(builder, $"{chapter.BookTitle} / Chapter {chapter.ChapterNumber}: {chapter.ChapterTitle}", markdown);
        builder.AppendLine($"- Revision: {chapter.RevisionStatusName}");
        AppendBlock(builder, "Summary", chapter.Summary, markdown);
        AppendBlock(builder, "Goal", chapter.GoalSummary, markdown);
        AppendBlock(builder, "Emotion", chapter.EmotionalGoal, markdown);
        AppendBlock(builder, "Reader Takeaway", chapter.ReaderTakeaway, markdown);
        AppendBlock(builder, "Must Include", chapter.MustInclude, markdown);
        AppendBlock(builder, "Risks", chapter.RisksOrConcerns, markdown);
    }

    /// <summary>
    /// Null or whitespace text writes nothing, not even the title. Otherwise it writes a level-3
    /// heading in Markdown or a bare title in text, then the trimmed text and a blank line.
    /// </summary>
    private static void AppendBlock(StringBuilder builder, string title, string text, bool markdown)
    {
        if (string.IsNullOrWhiteSpace(text))
        {
            return;
        }
        builder.AppendLine(markdown ? "### " + title : title);
        builder.AppendLine(text.Trim());
        builder.AppendLine();
    }

    private static void AppendTimeline(StringBuilder builder, IReadOnlyList<StoryBibleTimelineSummary> rows, bool markdown)
    {
        if (!rows.Any()) return;
        Heading(builder, "Timeline Summary", markdown);
        // Grouping on both book ID and title keeps two books with the same title apart. GroupBy
        // keeps the order in which groups and rows first appear, so the repository's ordering
        // survives.
        foreach (var group in rows.GroupBy(x => new { x.BookID, x.BookTitle }))
        {
            builder.AppendLine(markdown ? "### " + group.Key.BookTitle : group.Key.BookTitle);
            foreach (StoryBibleTimelineSummary scene in group)
            {
                builder.AppendLine($"- Chapter {scene.ChapterNumber}, Scene {scene.SceneNumber}: {scene.SceneTitle}");
                builder.AppendLine($"  POV: {scene.PovCharacterName ?? "Not set"}; Location: {scene.LocationPath ?? "Not set"}; Status: {scene.RevisionStatusName}");
                // The summary goes on an indented line of its own, and is skipped when blank.
                if (!string.IsNullOrWhiteSpace(scene.Summary)) builder.AppendLine($"  {scene.Summary}");
            }
            builder.AppendLine();
        }
    }

    private static void AppendCharacters(StringBuilder builder, IReadOnlyList<StoryBibleCharacterSummary> rows)
    {
        if (!rows.Any()) return;
        builder.AppendLine("## Characters").AppendLine();
        foreach (StoryBibleCharacterSummary row in rows)
        {
            // Characters with no placed scene show "not placed" for their first and last scene
            // labels.
            builder.AppendLine($"- {row.CharacterName}: {row.SceneCount} scenes; first {row.FirstSceneLabel ?? "not placed"}; last {row.LastSceneLabel ?? "not placed"}");
        }
        builder.AppendLine();
    }

    private static void AppendThreads(StringBuilder builder, IReadOnlyList<StoryBibleThreadSummary> rows)
    {
        if (!rows.Any()) return;
        builder.AppendLine("## Plot Threads").AppendLine();
        foreach (StoryBibleThreadSummary row in rows)
        {
            builder.AppendLine($"- {row.ThreadTitle} ({row.ThreadStatusName}, importance {row.Importance}): {row.EventHistory ?? "No events"}");
        }
        builder.AppendLine();
    }

    private static void AppendAssets(StringBuilder builder, IReadOnlyList<StoryBibleAssetSummary> rows)
    {
        if (!rows.Any()) return;
        builder.AppendLine("## Story Assets").AppendLine();
        foreach (StoryBibleAssetSummary row in rows)
        {
            builder.AppendLine($"- {row.AssetName} ({row.KindName}, {row.CurrentStateName ?? "No state"}): {row.EventHistory ?? "No events"}");
        }
        builder.AppendLine();
    }

    private static void AppendRelationships(StringBuilder builder, IReadOnlyList<StoryBibleRelationshipSummary> rows)
    {
        if (!rows.Any()) return;
        builder.AppendLine("## Relationships").AppendLine();
        foreach (StoryBibleRelationshipSummary row in rows)
        {
            // Builds the name or the fallback, then adds " / state" when the state is non-blank
            // and " (intensity n)" when an intensity is present. For example "Rivals", "Tense" and
            // 3 give "Rivals / Tense (intensity 3)".
            static string label(string? name, string fallback, string? state, int? intensity)
            {
                string value = name ?? fallback;
                if (!string.IsNullOrWhiteSpace(state)) value += " / " + state;
                if (intensity.HasValue) value += $" (intensity {intensity})";
                return value;
            }
            // For the initial label the relationship name falls back to the type name, then to "".
            // For the current label the current state is used as the name with no separate state,
            // so the result is either "State (intensity n)" or "No current state".
            builder.AppendLine($"- {row.CharacterAName} / {row.CharacterBName} [{row.RelationshipCategoryName}]: Initial: {label(row.InitialRelationshipName ?? row.RelationshipTypeName, "", row.InitialStateName, row.InitialIntensity)}; Current: {label(row.CurrentStateName, "No current state", null, row.CurrentIntensity)}; Events: {row.EventHistory ?? "No event history"}");
        }
        builder.AppendLine();
    }

    private static void AppendLocations(StringBuilder builder, IReadOnlyList<StoryBibleLocationSummary> rows)
    {
        if (!rows.Any()) return;
        builder.AppendLine("## Locations").AppendLine();
        foreach (StoryBibleLocationSummary row in rows)
        {
            builder.AppendLine($"- {row.LocationPath}: {row.SceneCount} scenes, {row.CharacterCount} characters, {row.AssetCount} assets");
        }
        builder.AppendLine();
    }

    private static void AppendCharacter(StringBuilder builder, ExportPacket packet)
    {
        // AppendPacket calls this only after checking that packet.Character is not null.
        Character character = packet.Character!;
        builder.AppendLine($"## {character.CharacterName}").AppendLine();
        builder.AppendLine($"- Short name: {character.ShortName}");
        builder.AppendLine($"- Sex: {character.Sex}");
        builder.AppendLine($"- Age at series start: {character.AgeAtSeriesStart}");
        builder.AppendLine($"- Height: {character.Height}");
        builder.AppendLine($"- Eye colour: {character.EyeColour}");
        // The description is set apart by blank lines, and only when it is not blank.
        if (!string.IsNullOrWhiteSpace(character.DefaultDescription))
        {
            builder.AppendLine().AppendLine(character.DefaultDescription).AppendLine();
        }
        foreach (SceneCharacter appearance in packet.CharacterAppearances)
        {
            builder.AppendLine($"- Appearance: {appearance.BookTitle} / Ch {appearance.ChapterNumber} / Scene {appearance.SceneNumber}: {appearance.SceneTitle} ({appearance.RoleInSceneTypeName})");
        }
        foreach (CharacterRelationship relationship in packet.CharacterRelationships)
        {
            builder.AppendLine($"- Relationship: {relationship.CharacterAName} / {relationship.CharacterBName}: {relationship.RelationshipTypeName}");
        }
        foreach (CharacterKnowledgeItem item in packet.CharacterKnowledge)
        {
            // Each knowledge line names the asset, or the plot thread's title when there is no
            // asset name.
            builder.AppendLine($"- Knowledge: {item.KnowledgeStateName} - {item.AssetName ?? item.ThreadTitle}: {item.Description}");
        }
        builder.AppendLine();
    }

    private static void AppendItems(StringBuilder builder, string title, IReadOnlyList<ExportBriefItem> rows, bool markdown)
    {
        if (!rows.Any()) return;
        Heading(builder, title, markdown);
        // Items are grouped by ItemType in first-appearance order, and each group gets its own
        // subheading under the section heading.
        foreach (var group in rows.GroupBy(x => x.ItemType))
        {
            builder.AppendLine(markdown ? "### " + group.Key : group.Key);
            foreach (ExportBriefItem item in group)
            {
                // The status in brackets and the ": detail" part appear only when non-blank, so
                // Title "Key" with Status "Open" and no detail gives "- Key [Open]".
                builder.AppendLine($"- {item.Title}{(string.IsNullOrWhiteSpace(item.Status) ? "" : " [" + item.Status + "]")}{(string.IsNullOrWhiteSpace(item.Detail) ? "" : ": " + item.Detail)}");
            }
            builder.AppendLine();
        }
    }

    private static void AppendResearch(StringBuilder builder, IReadOnlyList<ExportResearchItem> rows, bool markdown)
    {
        if (!rows.Any()) return;
        Heading(builder, "Research Pack", markdown);
        foreach (ExportResearchItem row in rows)
        {
            builder.AppendLine($"- {row.BookTitle} / Ch {row.ChapterNumber} / Scene {row.SceneNumber}: {row.Topic} - {row.Title}");
            // Detail and reference each go on their own indented line, and only when non-blank.
            if (!string.IsNullOrWhiteSpace(row.Detail)) builder.AppendLine($"  {row.Detail}");
            if (!string.IsNullOrWhiteSpace(row.Reference)) builder.AppendLine($"  {row.Reference}");
        }
        builder.AppendLine();
    }

    private static void AppendSearch(StringBuilder builder, IReadOnlyList<StoryBibleSearchResult> rows, bool markdown)
    {
        if (!rows.Any()) return;
        Heading(builder, "Search Results", markdown);
        // Results are grouped by ResultType, and each type is written as a subheading followed by
        // its matches.
        foreach (var group in rows.GroupBy(x => x.ResultType))
        {
            builder.AppendLine(markdown ? "### " + group.Key : group.Key);
            foreach (StoryBibleSearchResult row in group)
            {
                builder.AppendLine($"- {row.Title}{(string.IsNullOrWhiteSpace(row.Detail) ? "" : ": " + row.Detail)}");
            }
            builder.AppendLine();
        }
    }

    private static void AppendAttention(StringBuilder builder, IReadOnlyList<StoryBibleAttentionItem> rows)
    {
        if (!rows.Any()) return;
        builder.AppendLine("## Open Questions and Warnings").AppendLine();
        foreach (StoryBibleAttentionItem row in rows)
        {
            builder.AppendLine($"- {row.Category}: {row.Title}{(string.IsNullOrWhiteSpace(row.Detail) ? "" : " - " + row.Detail)}");
        }
        builder.AppendLine();
    }

    private static void AppendRevision(StringBuilder builder, IReadOnlyList<StoryBibleRevisionItem> rows)
    {
        if (!rows.Any()) return;
        builder.AppendLine("## Revision Status").AppendLine();
        foreach (StoryBibleRevisionItem row in rows)
        {
            // The count is printed before the detail text, so GroupName "Drafting", ItemCount 4
            // and Detail "scenes" give "- Drafting: 4 scenes".
            builder.AppendLine($"- {row.GroupName}: {row.ItemCount} {row.Detail}");
        }
        builder.AppendLine();
    }
}
