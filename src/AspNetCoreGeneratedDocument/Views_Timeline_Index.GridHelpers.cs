namespace AspNetCoreGeneratedDocument
{
    using System;
    using System.Linq;
    using PlotLine.Models;
    using PlotLine.ViewModels;

    internal sealed partial class Views_Timeline_Index : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<PlotLine.ViewModels.TimelineViewModel>
    {
        /// <summary>
        /// An empty chapter still gets one column, so its header never spans zero cells. For
        /// example, 0 scenes gives 1 and 3 scenes gives 3.
        /// </summary>
        internal static int ChapterColumnCount(ChapterTimelineViewModel chapter) => Math.Max(chapter.Scenes.Count, 1);

        /// <summary>
        /// Each chapter adds at least 1, so chapters with 0 and 3 scenes give 4. A book with no
        /// chapters gets 1, so the result is never below 1.
        /// </summary>
        internal static int BookColumnCount(BookTimelineViewModel book) =>
            Math.Max(book.Chapters.Any() ? book.Chapters.Sum(ChapterColumnCount) : 1, 1);

        /// <summary>
        /// This counts appearances, not slots, so a slot holding two appearances adds 2.
        /// </summary>
        internal static int AppearanceCount(CharacterLaneViewModel lane) => lane.SceneSlots.Sum(slot => slot.Appearances.Count);

        /// <summary>
        /// One appearance in either role is enough, whatever the total count. Role names match
        /// ignoring case.
        /// </summary>
        internal static bool HasLeadingRole(CharacterLaneViewModel lane) => lane.SceneSlots.SelectMany(slot => slot.Appearances)
            .Any(appearance => string.Equals(appearance.RoleInSceneTypeName, "POV Character", StringComparison.OrdinalIgnoreCase)
                || string.Equals(appearance.RoleInSceneTypeName, "Main Participant", StringComparison.OrdinalIgnoreCase));

        /// <summary>
        /// Classifies a character for swimlane placement using three signals in priority order:
        /// (1) the curated <see cref="Character.CharacterImportance"/> set in the Timeline Settings page;
        /// (2) text-import provenance ("Imported character classification: Major/Supporting/Minor" in <see cref="Character.DefaultDescription"/>);
        /// (3) a role heuristic: POV characters, main participants and characters with six or more
        ///     appearances are Major, characters with at most one appearance are Minor, and the rest are Secondary.
        /// </summary>
        internal static string CharacterGroup(CharacterLaneViewModel lane)
        {
            // A null description becomes empty, so the import checks simply fail and fall through.
            string description = lane.Character.DefaultDescription ?? string.Empty;

            // Curated importance first. A user classifying a character in Timeline Settings intentionally
            // overrides any other signal (import text, appearance count, POV heuristic, etc.).
            if (lane.Character.CharacterImportance >= 8)
            {
                return "Major characters";
            }
            else if (lane.Character.CharacterImportance >= 4)
            {
                return "Secondary / supporting characters";
            }
            else if (lane.Character.CharacterImportance is not null)
            {
                // Curated below 4: never promote to Major/Secondary, even if the character
                // is a POV with many appearances. Trust the user's classification.
                return "Minor / mentioned characters";
            }
            else if (description.Contains("Imported character classification: Major", StringComparison.OrdinalIgnoreCase))
            {
                // If several imported labels appear, the first match in Major, Supporting, Minor
                // order wins.
                return "Major characters";
            }
            else if (description.Contains("Imported character classification: Supporting", StringComparison.OrdinalIgnoreCase))
            {
                return "Secondary / supporting characters";
            }
            else if (description.Contains("Imported character classification: Minor", StringComparison.OrdinalIgnoreCase))
            {
                return "Minor / mentioned characters";
            }
            else if (HasLeadingRole(lane) || AppearanceCount(lane) >= 6)
            {
                return "Major characters";
            }
            else
            {
                // 0 or 1 appearances gives Minor, and 2 to 5 gives Secondary.
                return AppearanceCount(lane) <= 1 ? "Minor / mentioned characters" : "Secondary / supporting characters";
            }
        }

        /// <summary>
        /// These names must match CharacterGroup's strings exactly. Any other name sorts with
        /// Minor.
        /// </summary>
        internal static int CharacterGroupOrder(string groupName) => groupName switch
        {
            "Major characters" => 0,
            "Secondary / supporting characters" => 1,
            _ => 2
        };
    }
}
