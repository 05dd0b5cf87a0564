/*
 * Carries the JSON import page's state from one request to the next: the uploaded file or pasted
 * JSON text, four user choices, the preview built from the package, and messages for the page.
 * CanImport is derived from the preview's validation result and those choices, so an import is
 * allowed only when the package is valid, any warnings and any duplicate project title have each
 * been accepted, and the user has confirmed. SampleJson offers a complete example package covering
 * a project, cast, places, plot lines, story assets, scene dependencies and books.
 */
using Microsoft.AspNetCore.Http;
using PlotLine.Models;

namespace PlotLine.ViewModels;

/// <summary>
/// A plain settable model with no constructor and no methods that act on input; nothing here opens
/// the file, parses JsonText or builds the preview, so Preview, StatusMessage and TechnicalDetail
/// stay null and the flags stay false until other code assigns them. Because the flags default to
/// false and Preview to null, a fresh instance always reports CanImport as false.
/// </summary>
public sealed class ImportIndexViewModel
{
    /// <summary>
    /// Null when no file was posted. The property is only held here: this type never reads the
    /// stream or checks the file's length, name or content type, and it never copies the upload
    /// into JsonText.
    /// </summary>
    public IFormFile? JsonFile { get; set; }
    /// <summary>
    /// Consulted by CanImport only when Preview.HasDuplicateProjectTitle is true. Example: with a
    /// duplicate title and this false, CanImport is false even if everything else passes; with no
    /// duplicate, true and false give the same result.
    /// </summary>
    public bool AllowDuplicateProjectTitle { get; set; }
    /// <summary>
    /// The one choice that is needed in every case: a valid preview with no warnings and no
    /// duplicate title still gives CanImport false until this is true. It is checked last, so it
    /// only decides the result after the preview checks pass.
    /// </summary>
    public bool ConfirmImport { get; set; }
    /// <summary>
    /// Read by CanImport only when the validation result lists at least one warning. Example: a
    /// valid preview with two warnings and ConfirmImport true stays blocked until this is true;
    /// with zero warnings that check passes regardless.
    /// </summary>
    public bool AcknowledgeWarnings { get; set; }
    /// <summary>
    /// CanImport never reads this flag, so it neither enables nor blocks an import through that
    /// property; whatever it changes depends on code outside this type that reads it.
    /// </summary>
    public bool DryRun { get; set; }
    /// <summary>
    /// Null until a package has been previewed. While null, the null-conditional access in
    /// CanImport yields null, the property pattern fails to match, and the whole expression is
    /// false without the other flags being looked at.
    /// </summary>
    public ImportPreview? Preview { get; set; }
    /// <summary>
    /// Defaults to the empty string rather than null, so code reading it can call string members
    /// without a null check. The type never fills it itself and SampleJson is not copied in, so an
    /// empty value means no text has been set.
    /// </summary>
    public string JsonText { get; set; } = string.Empty;
    /// <summary>
    /// Optional text for the page; null means no message has been set, and no member of this type
    /// assigns it.
    /// </summary>
    public string? StatusMessage { get; set; }
    /// <summary>
    /// Nullable and unassigned here, like StatusMessage; as its own property it can be set or left
    /// null independently of the status text.
    /// </summary>
    public string? TechnicalDetail { get; set; }

    /// <summary>
    /// Recomputed on every read from four checks joined by &amp;&amp; that stop at the first false:
    /// the preview exists and its validation reports IsValid; there are no warnings or they are
    /// acknowledged; there is no duplicate title or duplicates are allowed; and ConfirmImport is
    /// set. Once the property pattern matches, Preview and Validation are known to be non-null, so
    /// the later direct accesses to them are not reached on null. Example: valid, two warnings,
    /// AcknowledgeWarnings false, ConfirmImport true gives false; setting AcknowledgeWarnings to
    /// true then gives true if the title is not a duplicate.
    /// </summary>
    public bool CanImport =>
        Preview?.Validation is { IsValid: true }
        && (!Preview.Validation.Warnings.Any() || AcknowledgeWarnings)
        && (!Preview.HasDuplicateProjectTitle || AllowDuplicateProjectTitle)
        && ConfirmImport;

    /// <summary>
    /// Static and built from a raw string literal, so every read returns the same text, and the
    /// indentation of the closing quotes is stripped from each line, leaving the JSON flush left.
    /// Books nest chapters and scenes, while plot events, asset states and dependencies point at
    /// scenes by bookOrder, chapterOrder and sceneOrder, and characters, locations and owners are
    /// referred to by name. The aliases block maps alternate spellings onto those names. One
    /// location alias targets a name no location entry carries, and one dependency strength is the
    /// string "7" where the others are words.
    /// </summary>
    public static string SampleJson => """
    {
      "packageVersion": "1.0",
      "source": "JSON Import Phase 1G sample",
      "createdBy": "PlotWeaver Studio sample generator",
      "createdDate": "2026-06-02",
      "description": "Phase 1G sample with aliases, metadata, dependencies, and a few validation warnings.",
      "project": {
        "title": "The Glass Meridian",
        "description": "A placeholder two-book fantasy outline.",
        "notes": "Imported sample data for testing."
      },
      "aliases": {
        "characters": {
          "mara vale": "Mara",
          "Ilen Or": "Ilen"
        },
        "locations": {
          "service staircase": "Service stair",
          "Tidal Causeway": "Tidal causeway",
          "old stairs": "Missing Stairwell"
        }
      },
      "characters": [
        { "name": "Mara", "displayName": "Mara Vale", "shortName": "Mara", "role": "Main protagonist", "importance": 10, "description": "Courier drawn into the hidden city.", "notes": "Primary POV for book one." },
        { "name": "Ilen", "displayName": "Ilen Or", "shortName": "Ilen", "role": "Guide", "importance": 8, "description": "Watchman with partial knowledge of the old routes.", "notes": "Carries secrets into book two." },
        { "name": "Sera", "displayName": "Sera Quill", "shortName": "Sera", "role": "Antagonist", "importance": 7, "description": "Rival mapmaker.", "notes": "Opposes the expedition." },
        { "name": "Tovin", "displayName": "Tovin Reed", "shortName": "Tovin", "role": "Supporting", "importance": 5, "description": "Mechanic and signal reader.", "notes": "Useful for technical scenes." }
      ],
      "locations": [
        { "name": "Old Arcade", "displayName": "Old Arcade", "type": "Building", "description": "Covered shopping arcade above the hidden route.", "notes": "Opening location." },
        { "name": "Service stair", "displayName": "Service Stair", "type": "Room", "parentLocationName": "Old Arcade", "description": "Narrow stair behind a locked panel.", "notes": "Connects to the lower city." },
        { "name": "Lantern Court", "displayName": "Lantern Court", "type": "Landmark", "description": "Underground civic court lit by glass lamps.", "notes": "Central discovery location." },
        { "name": "Clockwork Shore", "displayName": "Clockwork Shore", "type": "Outdoor Area", "description": "Mechanical coastline beyond the city.", "notes": "Book two setting." },
        { "name": "Tidal causeway", "displayName": "Tidal Causeway", "type": "Outdoor Area", "parentLocationName": "Clockwork Shore", "description": "Crossing exposed at low tide.", "notes": "Final sample scene location." }
      ],
      "plotLines": [
        {
          "name": "Hidden City Mystery",
          "displayName": "Hidden City Mystery",
          "type": "Mystery",
          "importance": 10,
          "description": "The central question of what lies beneath the city.",
          "notes": "Sample main mystery line.",
          "threads": [
            {
              "name": "The Brass Key",
              "displayName": "The Brass Key",
              "type": "Clue",
              "status": "Developing",
              "importance": 8,
              "description": "The key points toward the lower city.",
              "notes": "Thread imported from sample JSON.",
              "events": [
                { "bookOrder": 1, "chapterOrder": 1, "sceneOrder": 1, "title": "Key discovered", "eventType": "Introduced", "summary": "Mara finds the brass key.", "impact": "Opens the route beneath the arcade.", "importance": 8, "notes": "First marker." },
                { "bookOrder": 1, "chapterOrder": 2, "sceneOrder": 1, "title": "Map gap revealed", "eventType": "Developed", "summary": "The key does not match the visible map.", "impact": "Expands the mystery.", "importance": 7, "notes": "Shows there is more below." }
              ]
            },
            {
              "name": "Missing Captain",
              "displayName": "Missing Captain",
              "type": "Question",
              "status": "Introduced",
              "importance": 6,
              "description": "A name on the signal plate points to a missing captain.",
              "events": [
                { "bookOrder": 2, "chapterOrder": 2, "sceneOrder": 1, "title": "Captain named", "eventType": "Question Raised", "summary": "The signal names a missing captain.", "impact": "Sets up the next search.", "importance": 6, "notes": "Book two escalation." }
              ]
            }
          ]
        },
        {
          "name": "Rival Expedition",
          "displayName": "Rival Expedition",
          "type": "Threat",
          "importance": 7,
          "description": "Sera's group races the protagonists.",
          "threads": [
            {
              "name": "Sera's Pressure",
              "displayName": "Sera's Pressure",
              "type": "Threat",
              "status": "Developing",
              "importance": 7,
              "description": "Sera appears as active opposition.",
              "events": [
                { "bookOrder": 2, "chapterOrder": 2, "sceneOrder": 2, "title": "Camp sighted", "eventType": "Introduced", "summary": "Sera's camp is visible across the causeway.", "impact": "Turns the crossing into a race.", "importance": 7, "notes": "Visible antagonist pressure." }
              ]
            }
          ]
        }
      ],
      "storyAssets": [
        {
          "name": "Brass key",
          "displayName": "The Brass Key",
          "type": "Object",
          "importance": 9,
          "description": "A warm brass key with a notch pattern that does not match city locks.",
          "notes": "Tracks the mystery through book one.",
          "initialOwnerCharacterName": "Mara",
          "initialLocationName": "Old Arcade",
          "states": [
            { "bookOrder": 1, "chapterOrder": 1, "sceneOrder": 1, "stateName": "Known", "description": "Mara finds the key in the old arcade.", "notes": "First asset state." },
            { "bookOrder": 1, "chapterOrder": 2, "sceneOrder": 1, "stateName": "Changed", "description": "The key reacts to the lantern court map.", "notes": "Shows the key is more than a door tool." }
          ],
          "events": [
            { "bookOrder": 1, "chapterOrder": 1, "sceneOrder": 1, "eventType": "Introduced", "title": "Key found", "summary": "Mara pockets the key after the impossible doorway appears.", "characterName": "Mara", "locationName": "Old Arcade", "notes": "Creates initial custody." },
            { "bookOrder": 1, "chapterOrder": 2, "sceneOrder": 1, "eventType": "Used", "title": "Key warms near the map", "summary": "The brass key warms in Mara's hand near the incomplete map.", "characterName": "Mara", "locationName": "Lantern Court", "notes": "Moves the asset to the hidden city." }
          ]
        },
        {
          "name": "Signal plate",
          "displayName": "The Signal Plate",
          "type": "Clue",
          "importance": 8,
          "description": "A damaged brass plate that carries a warning from the coast.",
          "initialOwnerCharacterName": "Tovin",
          "initialLocationName": "Clockwork Shore",
          "states": [
            { "bookOrder": 2, "chapterOrder": 1, "sceneOrder": 2, "stateName": "Damaged", "description": "The plate is cracked by salt and failed gears." },
            { "bookOrder": 2, "chapterOrder": 2, "sceneOrder": 1, "stateName": "Known", "description": "Mara translates the warning." }
          ],
          "events": [
            { "bookOrder": 2, "chapterOrder": 1, "sceneOrder": 2, "eventType": "Discovered", "title": "Plate recovered", "summary": "Tovin pulls the plate free from the broken machine.", "characterName": "Tovin", "locationName": "Clockwork Shore" },
            { "bookOrder": 2, "chapterOrder": 2, "sceneOrder": 1, "eventType": "Revealed", "title": "Warning translated", "summary": "The plate names the missing captain and points toward Sera's route.", "characterName": "Mara", "locationName": "Clockwork Shore" }
          ]
        },
        {
          "name": "Tide chart",
          "displayName": "Ilen's Tide Chart",
          "type": "Document",
          "importance": 6,
          "description": "A folded chart showing when the causeway opens.",
          "initialOwnerCharacterName": "Ilen",
          "initialLocationName": "Tidal causeway",
          "states": [
            { "bookOrder": 2, "chapterOrder": 2, "sceneOrder": 2, "stateName": "Known", "description": "Ilen confirms the safe crossing window." }
          ],
          "events": [
            { "bookOrder": 2, "chapterOrder": 2, "sceneOrder": 2, "eventType": "Used", "title": "Crossing window found", "summary": "Ilen uses the chart to time the causeway crossing.", "characterName": "Ilen", "locationName": "Tidal causeway" }
          ]
        }
      ],
      "sceneDependencies": [
        {
          "fromScene": { "bookOrder": 1, "chapterOrder": 1, "sceneOrder": 1 },
          "toScene": { "bookOrder": 1, "chapterOrder": 1, "sceneOrder": 2 },
          "dependencyType": "Requires",
          "strength": "Hard",
          "description": "Mara needs to find the arcade door before choosing to descend.",
          "notes": "Opening cause and effect."
        },
        {
          "fromScene": { "bookOrder": 1, "chapterOrder": 1, "sceneOrder": 2 },
          "toScene": { "bookOrder": 1, "chapterOrder": 2, "sceneOrder": 1 },
          "dependencyType": "Reveals",
          "strength": "Strong",
          "description": "The descent sets up the first view of Lantern Court."
        },
        {
          "fromScene": { "bookOrder": 1, "chapterOrder": 2, "sceneOrder": 2 },
          "toScene": { "bookOrder": 2, "chapterOrder": 1, "sceneOrder": 1 },
          "dependencyType": "Follows",
          "strength": "Medium",
          "description": "Ilen's bargain motivates the later departure."
        },
        {
          "fromScene": { "bookOrder": 2, "chapterOrder": 1, "sceneOrder": 2 },
          "toScene": { "bookOrder": 2, "chapterOrder": 2, "sceneOrder": 1 },
          "dependencyType": "Reveals",
          "strength": "Hard",
          "description": "The damaged signal plate must be recovered before Mara can translate it."
        },
        {
          "fromScene": { "bookOrder": 2, "chapterOrder": 2, "sceneOrder": 1 },
          "toScene": { "bookOrder": 2, "chapterOrder": 2, "sceneOrder": 2 },
          "dependencyType": "Blocks",
          "strength": "7",
          "description": "The warning turns the causeway crossing into a race."
        }
      ],
      "books": [
        {
          "title": "Book One",
          "subtitle": "The Map Beneath the City",
          "seriesOrder": 1,
          "dependsOnPreviousBook": false,
          "description": "The opening movement of the story.",
          "notes": "Keep this book focused on discovery.",
          "chapters": [
            {
              "chapterNumber": 1,
              "title": "A Door in the Rain",
              "order": 1,
              "summary": "Mara finds a hidden route under the old district.",
              "notes": "Establish the central mystery.",
              "scenes": [
                {
                  "sceneNumber": 1,
                  "title": "The Locked Arcade",
                  "order": 1,
                  "summary": "A late delivery leads to an impossible doorway.",
                  "povCharacterName": "Mara",
                  "locationName": "Old Arcade",
                  "dateTimeText": "Rainy evening",
                  "purposeText": "Introduce the mystery",
                  "outcomeText": "Mara keeps the brass key",
                  "notes": "Quiet, tense opening.",
                  "sceneCharacters": [
                    { "characterName": "Mara", "roleInScene": "POV", "importance": 10, "notes": "Finds the key." },
                    { "characterName": "Tovin", "roleInScene": "Supporting", "importance": 4, "notes": "Warns Mara not to linger." }
                  ]
                },
                {
                  "sceneNumber": 2,
                  "title": "Footsteps Below",
                  "order": 2,
                  "summary": "Mara hears someone moving beneath the street.",
                  "povCharacterName": "Mara",
                  "locationName": "Service stair",
                  "dateTimeText": "Same evening",
                  "purposeText": "Escalate the discovery",
                  "outcomeText": "She chooses to descend",
                  "notes": "End on a decision.",
                  "sceneCharacters": [
                    { "characterName": "Mara", "roleInScene": "POV", "importance": 10, "notes": "Chooses to descend." },
                    { "characterName": "Ilen", "roleInScene": "Present", "importance": 6, "notes": "Unseen at first." }
                  ]
                }
              ]
            },
            {
              "chapterNumber": 2,
              "title": "The Lantern Court",
              "order": 2,
              "summary": "The route opens into a forgotten civic space.",
              "notes": "Add wonder, but keep danger near.",
              "scenes": [
                {
                  "sceneNumber": 1,
                  "title": "A City Under Glass",
                  "order": 1,
                  "summary": "Mara sees the underground court for the first time.",
                  "povCharacterName": "Mara",
                  "locationName": "Lantern Court",
                  "dateTimeText": "Later that night",
                  "purposeText": "Reveal the hidden setting",
                  "outcomeText": "Mara realizes the map is incomplete",
                  "notes": "Use strong visual contrast.",
                  "sceneCharacters": [
                    { "characterName": "Mara", "roleInScene": "POV", "importance": 10, "notes": "First glimpse of the court." },
                    { "characterName": "Ilen", "roleInScene": "Supporting", "importance": 7, "notes": "Explains only part of the truth." }
                  ]
                },
                {
                  "sceneNumber": 2,
                  "title": "The Watchman's Offer",
                  "order": 2,
                  "summary": "Ilen offers help at a cost.",
                  "povCharacterName": "Ilen",
                  "locationName": "Lantern Court",
                  "dateTimeText": "Later that night",
                  "purposeText": "Introduce an uneasy ally",
                  "outcomeText": "Mara accepts a temporary guide",
                  "notes": "Trust should feel provisional.",
                  "sceneCharacters": [
                    { "characterName": "Ilen", "roleInScene": "POV", "importance": 8, "notes": "Frames the bargain." },
                    { "characterName": "Mara", "roleInScene": "Present", "importance": 8, "notes": "Accepts with reservations." }
                  ]
                }
              ]
            }
          ]
        },
        {
          "title": "Book Two",
          "subtitle": "The Clockwork Shore",
          "seriesOrder": 2,
          "dependsOnPreviousBook": true,
          "description": "The story widens beyond the city.",
          "notes": "Seed consequences from book one.",
          "chapters": [
            {
              "chapterNumber": 1,
              "title": "Tide Tables",
              "order": 1,
              "summary": "The route points toward a mechanical coastline.",
              "notes": "Reorient the cast after the first book.",
              "scenes": [
                {
                  "sceneNumber": 1,
                  "title": "Departure Bell",
                  "order": 1,
                  "summary": "The expedition leaves before dawn.",
                  "povCharacterName": "Ilen",
                  "locationName": "Clockwork Shore",
                  "dateTimeText": "Early morning",
                  "purposeText": "Start the next journey",
                  "outcomeText": "The group reaches the shore",
                  "notes": "Keep momentum high.",
                  "sceneCharacters": [
                    { "characterName": "Ilen", "roleInScene": "POV", "importance": 8, "notes": "Knows the tide table." },
                    { "characterName": "Mara", "roleInScene": "Present", "importance": 8, "notes": "Questions the plan." },
                    { "characterName": "Tovin", "roleInScene": "Supporting", "importance": 5, "notes": "Carries tools." }
                  ]
                },
                {
                  "sceneNumber": 2,
                  "title": "Salt in the Gears",
                  "order": 2,
                  "summary": "The first coastal machine fails in a revealing way.",
                  "povCharacterName": "Ilen",
                  "locationName": "Clockwork Shore",
                  "dateTimeText": "Midday",
                  "purposeText": "Show the new world's rules",
                  "outcomeText": "They find a damaged signal plate",
                  "notes": "Make the mechanism readable.",
                  "sceneCharacters": [
                    { "characterName": "Ilen", "roleInScene": "POV", "importance": 8, "notes": "Recognizes sabotage." },
                    { "characterName": "Tovin", "roleInScene": "Supporting", "importance": 6, "notes": "Repairs enough to continue." }
                  ]
                }
              ]
            },
            {
              "chapterNumber": 2,
              "title": "The Signal Plate",
              "order": 2,
              "summary": "The signal points to a rival expedition.",
              "notes": "Bring in pressure from outside the group.",
              "scenes": [
                {
                  "sceneNumber": 1,
                  "title": "A Message in Brass",
                  "order": 1,
                  "summary": "The plate reveals a warning.",
                  "povCharacterName": "Mara",
                  "locationName": "Clockwork Shore",
                  "dateTimeText": "Afternoon",
                  "purposeText": "Translate the clue",
                  "outcomeText": "The warning names a missing captain",
                  "notes": "Make the clue actionable.",
                  "sceneCharacters": [
                    { "characterName": "Mara", "roleInScene": "POV", "importance": 10, "notes": "Interprets the warning." },
                    { "characterName": "Sera", "roleInScene": "Mentioned", "importance": 6, "notes": "Named by the signal." }
                  ]
                },
                {
                  "sceneNumber": 2,
                  "title": "Smoke on the Causeway",
                  "order": 2,
                  "summary": "Sera's camp appears across the water.",
                  "povCharacterName": "Mara",
                  "locationName": "Tidal causeway",
                  "dateTimeText": "Sunset",
                  "purposeText": "Introduce opposition",
                  "outcomeText": "The group prepares to cross",
                  "notes": "End with forward motion.",
                  "sceneCharacters": [
                    { "characterName": "Mara", "roleInScene": "POV", "importance": 10, "notes": "Chooses to cross." },
                    { "characterName": "Sera", "roleInScene": "Antagonist", "importance": 7, "notes": "Visible across the causeway." },
                    { "characterName": "Ilen", "roleInScene": "Supporting", "importance": 6, "notes": "Warns about the tide." }
                  ]
                }
              ]
            }
          ]
        }
      ]
    }
    """;
}
