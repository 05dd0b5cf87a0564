/*
 * Loads Markdown help articles from a Help/Articles folder under the content root, turns each
 * file's front matter and body into a HelpArticle, and answers lookups over that list. Every
 * public query goes through GetAllArticles, which loads all files on first use and caches the list
 * behind a lock. ParseArticle separates the front matter from the body, fills fields through
 * GetValue and SplitTags, and combines structural problems with the required-field checks from
 * Validate. The cache is never cleared, so later changes to the files are not seen by the same
 * instance.
 */
using Microsoft.AspNetCore.Hosting;
using PlotLine.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace PlotLine.Services
{
    public sealed class HelpService : IHelpService
    {
        private readonly IWebHostEnvironment environment;
        /// <summary>
        /// Guards the first load so that threads calling at the same moment parse the folder only
        /// once.
        /// </summary>
        private readonly object cacheLock;

        /// <summary>
        /// Null until a load finishes, then set once and never replaced; an empty result from a
        /// missing folder is also non-null and so stays cached.
        /// </summary>
        private IReadOnlyList<HelpArticle>? cachedArticles;

        public HelpService(IWebHostEnvironment environment)
        {
            this.environment = environment;

            cacheLock = new object();
        }

        // =========================================================
        // PUBLIC API
        // =========================================================

        public IReadOnlyList<HelpArticle> GetAllArticles()
        {
            // Fast path without locking once the list exists.
            if (cachedArticles != null)
            {
                return cachedArticles;
            }

            lock (cacheLock)
            {
                // Checked again inside the lock because another thread may have finished loading
                // while this one waited.
                if (cachedArticles == null)
                {
                    cachedArticles = LoadArticles();
                }

                return cachedArticles;
            }
        }

        /// <summary>
        /// Matches case-insensitively. If several files share a key, the first in path order wins.
        /// A blank key returns null early, so articles with an empty ContextKey are never found
        /// this way.
        /// </summary>
        public HelpArticle? GetByContextKey(
            string contextKey
        )
        {
            if (string.IsNullOrWhiteSpace(contextKey))
            {
                return null;
            }

            return GetAllArticles()
                .FirstOrDefault(
                    x => string.Equals(
                        x.ContextKey,
                        contextKey,
                        StringComparison.OrdinalIgnoreCase
                    )
                );
        }

        public HelpArticle? GetByRelativePath(
            string relativePath
        )
        {
            if (string.IsNullOrWhiteSpace(relativePath))
            {
                return null;
            }

            // Stored paths always use forward slashes, so a Windows-style input such as
            // "Guides\Export.md" still matches "guides/export.md".
            string normalisedPath =
                relativePath.Replace(
                    '\\',
                    '/'
                );

            return GetAllArticles()
                .FirstOrDefault(
                    x => string.Equals(
                        x.RelativePath,
                        normalisedPath,
                        StringComparison.OrdinalIgnoreCase
                    )
                );
        }

        /// <summary>
        /// Scores every other article: 2 for the same category plus 1 for each of its tags found in
        /// this article's tags. For example, with category "Export" and tags "pdf, print", a
        /// candidate in "Export" tagged "PDF" scores 3. A candidate in another category with both
        /// tags scores 2. Score 0 is dropped. Ties are ordered by title. A maxItems of zero or less
        /// yields an empty list. Exclusion is by ContextKey, so if this article's key is empty,
        /// every other article with an empty key is skipped too.
        /// </summary>
        public IReadOnlyList<HelpArticle> GetRelatedArticles(
            HelpArticle article,
            int maxItems = 5
        )
        {
            // Lower-cased into a set so that the tag comparison ignores case.
            HashSet<string> tags = article.Tags
                .Select(x => x.ToLowerInvariant())
                .ToHashSet();

            return GetAllArticles()
                .Where(
                    x => !string.Equals(
                        x.ContextKey,
                        article.ContextKey,
                        StringComparison.OrdinalIgnoreCase
                    )
                )
                .Select(
                    x => new
                    {
                        Article = x,
                        Score =
                            (
                                string.Equals(
                                    x.Category,
                                    article.Category,
                                    StringComparison.OrdinalIgnoreCase
                                )
                                    ? 2
                                    : 0
                            )
                            +
                            x.Tags.Count(
                                tag => tags.Contains(
                                    tag.ToLowerInvariant()
                                )
                            )
                    }
                )
                .Where(x => x.Score > 0)
                .OrderByDescending(x => x.Score)
                .ThenBy(x => x.Article.Title)
                .Take(maxItems)
                .Select(x => x.Article)
                .ToList();
        }

        /// <summary>
        /// Lists every loaded file, invalid ones included, so missing or broken help can be
        /// reported. Items with an empty ContextKey sort first.
        /// </summary>
        public IReadOnlyList<HelpCoverageItem> GetCoverage()
        {
            return GetAllArticles()
                .Select(
                    x => new HelpCoverageItem
                    {
                        ContextKey =
                            x.ContextKey,

                        FilePath =
                            x.RelativePath,

                        IsValid =
                            x.IsValid,

                        ValidationIssues =
                            x.ValidationIssues
                    }
                )
                .OrderBy(x => x.ContextKey)
                .ThenBy(x => x.FilePath)
                .ToList();
        }

        // =========================================================
        // LOADING
        // =========================================================

        private IReadOnlyList<HelpArticle> LoadArticles()
        {
            // Resolved against the content root, for example {ContentRoot}/Help/Articles, and
            // searched recursively below.
            string articleRoot = Path.Combine(
                environment.ContentRootPath,
                "Help",
                "Articles"
            );

            // An absent folder yields an empty list, and that list is cached, so a folder created
            // later is not picked up.
            if (!Directory.Exists(articleRoot))
            {
                return Array.Empty<HelpArticle>();
            }

            // Sorted by full path ignoring case, so the load order is stable. That order decides
            // which duplicate key the lookups return.
            string[] files =
                Directory.EnumerateFiles(
                        articleRoot,
                        "*.md",
                        SearchOption.AllDirectories
                    )
                    .OrderBy(x => x, StringComparer.OrdinalIgnoreCase)
                    .ToArray();

            List<HelpArticle> articles =
                new List<HelpArticle>();

            foreach (string file in files)
            {
                // Nothing here catches exceptions. A file that cannot be read makes the whole load
                // throw, and cachedArticles stays null, so the next call tries again.
                HelpArticle article = ParseArticle(
                    articleRoot,
                    file
                );

                articles.Add(article);
            }

            return articles;
        }

        private static HelpArticle ParseArticle(
            string articleRoot,
            string filePath
        )
        {
            string raw = File.ReadAllText(filePath);

            // Relative to the article root with forward slashes, for example "Guides/Export.md".
            // This is the form GetByRelativePath compares against.
            string relativePath = Path.GetRelativePath(
                    articleRoot,
                    filePath
                )
                .Replace('\\', '/');

            Dictionary<string, string> metadata =
                new Dictionary<string, string>(
                    StringComparer.OrdinalIgnoreCase
                );

            // The body stays the whole raw text when the front matter is missing or unclosed.
            string markdownContent = raw;

            List<string> validationIssues = new List<string>();

            // =========================================================
            // YAML FRONT MATTER
            // =========================================================

            if (raw.StartsWith(
                    "---",
                    StringComparison.Ordinal
                ))
            {
                using StringReader reader =
                    new StringReader(raw);

                // Discards the opening delimiter line.
                reader.ReadLine();

                List<string> yamlLines =
                    new List<string>();

                bool frontMatterClosed = false;

                string? line;

                while ((line = reader.ReadLine()) != null)
                {
                    // The closing delimiter may carry surrounding whitespace, but it must
                    // otherwise be exactly three dashes.
                    if (line.Trim() == "---")
                    {
                        frontMatterClosed = true;
                        break;
                    }

                    yamlLines.Add(line);
                }

                if (frontMatterClosed)
                {
                    // Metadata is used only when the block was closed. An unclosed block leaves
                    // every field empty, so Validate reports the required fields as well.
                    metadata =
                        ParseFrontMatter(yamlLines);

                    // Removes blank lines between the closing delimiter and the body.
                    markdownContent =
                        reader.ReadToEnd().TrimStart();
                }
                else
                {
                    validationIssues.Add(
                        "Front matter was opened but not closed."
                    );
                }
            }
            else
            {
                validationIssues.Add(
                    "Front matter is missing."
                );
            }

            // Keys missing from the front matter come through as empty strings, never null.
            HelpArticle article = new HelpArticle
            {
                Title =
                    GetValue(metadata, "title"),

                Category =
                    GetValue(metadata, "category"),

                Tags =
                    SplitTags(
                        GetValue(metadata, "tags")
                    ),

                ContextKey =
                    GetValue(metadata, "contextKey"),

                Micro =
                    GetValue(metadata, "micro"),

                QuickTitle =
                    GetValue(metadata, "quickTitle"),

                QuickSummary =
                    GetValue(metadata, "quickSummary"),

                Screenshot =
                    GetValue(metadata, "screenshot"),

                MarkdownContent =
                    markdownContent,

                RelativePath =
                    relativePath
            };

            // Structural issues come first in the list, followed by the required-field issues.
            validationIssues.AddRange(
                Validate(article)
            );

            article.ValidationIssues =
                validationIssues;

            return article;
        }

        // =========================================================
        // FRONT MATTER PARSING
        // =========================================================

        private static Dictionary<string, string> ParseFrontMatter(
            IEnumerable<string> lines
        )
        {
            Dictionary<string, string> metadata =
                new Dictionary<string, string>(
                    StringComparer.OrdinalIgnoreCase
                );

            foreach (string raw in lines)
            {
                // Splits at the first colon only, so "title: Export: PDF" gives key "title" and
                // value "Export: PDF". Lines without a colon, such as YAML list items, are
                // skipped, and so are lines that start with a colon.
                int separatorIndex = raw.IndexOf(':');

                if (separatorIndex <= 0)
                {
                    continue;
                }

                string key = raw[..separatorIndex].Trim();

                // Trim('"') strips all leading and trailing double quotes, so "\"Export\"" becomes
                // "Export". Single quotes are kept.
                string value =
                    raw[(separatorIndex + 1)..]
                        .Trim()
                        .Trim('"');

                // A repeated key overwrites the earlier value, and keys are compared
                // case-insensitively.
                metadata[key] = value;
            }

            return metadata;
        }

        // =========================================================
        // VALIDATION
        // =========================================================

        private static IReadOnlyList<string> Validate(
            HelpArticle article
        )
        {
            // Category, tags, micro and screenshot are optional. Only these four fields produce
            // issues.
            List<string> issues = new List<string>();

            if (string.IsNullOrWhiteSpace(article.Title))
            {
                issues.Add("Title is required.");
            }

            if (string.IsNullOrWhiteSpace(article.ContextKey))
            {
                issues.Add("ContextKey is required.");
            }

            if (string.IsNullOrWhiteSpace(article.QuickTitle))
            {
                issues.Add("QuickTitle is required.");
            }

            if (string.IsNullOrWhiteSpace(article.QuickSummary))
            {
                issues.Add("QuickSummary is required.");
            }

            return issues;
        }

        // =========================================================
        // HELPERS
        // =========================================================

        private static string GetValue(
            IReadOnlyDictionary<string, string> metadata,
            string key
        )
        {
            // Absent keys map to an empty string, which keeps every article field non-null.
            return metadata.TryGetValue(
                key,
                out string? value
            )
                ? value
                : string.Empty;
        }

        private static IReadOnlyList<string> SplitTags(
            string? tags
        )
        {
            if (string.IsNullOrWhiteSpace(tags))
            {
                return Array.Empty<string>();
            }

            // Trims and drops empty entries, so "pdf, print,, " gives ["pdf", "print"]. Duplicates
            // are kept.
            return tags.Split(
                ',',
                StringSplitOptions.TrimEntries |
                StringSplitOptions.RemoveEmptyEntries
            );
        }
    }
}
