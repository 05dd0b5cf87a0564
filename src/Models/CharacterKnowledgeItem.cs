/*
 * A character's knowledge at a scene, in a given knowledge state, optionally about a story asset,
 * a plot thread or both, with an optional source event and display names.
 */
namespace PlotLine.Models;

public sealed class CharacterKnowledgeItem
{
    public int CharacterKnowledgeID { get; set; }
    public int CharacterID { get; set; }
    public string? CharacterName { get; set; }
    public int? StoryAssetID { get; set; }
    public int? PlotThreadID { get; set; }
    public int SceneID { get; set; }
    public string? SceneLabel { get; set; }
    public int KnowledgeStateID { get; set; }
    public int? SourceEventID { get; set; }
    public string? Description { get; set; }
    public string? KnowledgeStateName { get; set; }
    public string? AssetName { get; set; }
    public string? ThreadTitle { get; set; }
}
