/*
 * Defines the summary record returned by a novel-project import and a JSON converter that turns
 * loosely typed importance values into an optional 1–10 integer. The record carries per-entity
 * creation counts alongside diagnostic counts and message lists, and the converter reads numbers,
 * numeric strings or descriptive labels.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace PlotLine.Models;

#region ImportResult
/// <summary>
/// Summary of a novel-project bootstrap import.
/// </summary>
public sealed record ImportResult
{
public bool Succeeded { get; init; }
public int? ProjectID { get; init; }
public string ProjectName { get; init; } = string.Empty;
public int BooksCreated { get; init; }
public int ChaptersCreated { get; init; }
public int ScenesCreated { get; init; }
public int CharactersCreated { get; init; }
public int LocationsCreated { get; init; }
public int SceneCharacterAppearancesCreated { get; init; }
public int PlotLinesCreated { get; init; }
public int PlotThreadsCreated { get; init; }
public int ThreadEventsCreated { get; init; }
public int StoryAssetsCreated { get; init; }
public int AssetStatesCreated { get; init; }
public int AssetEventsCreated { get; init; }
public int AssetCustodyEventsCreated { get; init; }
public int SceneDependenciesCreated { get; init; }
public bool IsDryRun { get; init; }

public int ErrorCount { get; init; }
public int WarningCount { get; init; }
public int AutoCorrectionCount { get; init; }
public int SkippedItemCount { get; init; }
public int UnresolvedReferenceCount { get; init; }
/// <summary>
/// These lists default to empty collections rather than null, so callers can enumerate them without
/// a null check unless a null is set explicitly.
/// </summary>
public IReadOnlyList<string> AutoCorrections { get; init; } = [];
public IReadOnlyList<string> SkippedOptionalFields { get; init; } = [];
public IReadOnlyList<string> UnresolvedWarnings { get; init; } = [];
public string TechnicalDetail { get; init; } = string.Empty;
public string Message { get; init; } = string.Empty;
}

#endregion

#region JsonConverter: Importance tolerance
/// <summary>
/// Accepts numbers / numeric strings / Major / Supporting / Minor / null.
/// Numbers are clamped to 1-10; labels map to 10, 6 or 2.
/// </summary>
public sealed class ImportImportanceJsonConverter : JsonConverter<int?>
{
public override int? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
{
if (reader.TokenType == JsonTokenType.Null) return null;
// TryGetInt32 fails for fractional or out-of-range numbers such as 3.5, which then fail the String
// check below and return null.
if (reader.TokenType == JsonTokenType.Number && reader.TryGetInt32(out var n))
    return Math.Clamp(n, 1, 10);
if (reader.TokenType != JsonTokenType.String) return null;
var s = reader.GetString()?.Trim();
if (string.IsNullOrWhiteSpace(s)) return null;
// Trimming first lets " 12 " parse as 12, which is then clamped to 10.
if (int.TryParse(s, out var direct))
    return Math.Clamp(direct, 1, 10);
var l = s.ToLowerInvariant();
// Matching is by substring and in this order, so the first hit wins: "supporting main" contains
// "main" and yields 10.
if (l.Contains("major") || l.Contains("main") || l.Contains("protagonist")) return 10;
if (l.Contains("support") || l.Contains("secondary")) return 6;
if (l.Contains("minor") || l.Contains("background") || l.Contains("cameo")) return 2;
// Unrecognized labels return null instead of throwing.
return null;
}

public override void Write(Utf8JsonWriter writer, int? value, JsonSerializerOptions options)
{
// Only the number is written, so labels do not round-trip: "Major" reads as 10 and writes back as
// 10.
if (value is null) { writer.WriteNullValue(); return; }
writer.WriteNumberValue(value.Value);
}
}
#endregion
