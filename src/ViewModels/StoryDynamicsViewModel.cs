/*
 * Defines four view models about a project's characters and relationships, each holding a Project
 * and a list of DynamicsIssue. The arc and knowledge timeline models share the
 * CharacterKnowledgeItem type. The relationship model lists RelationshipProgressionPoint rows
 * rather than the RelationshipEvent records the arc model uses.
 */
using PlotLine.Models;

namespace PlotLine.ViewModels;

public sealed class CharacterArcViewModel
{
    public Project Project { get; set; } = new Project();
    public Character Character { get; set; } = new Character();
    public IReadOnlyList<CharacterArcPoint> ArcPoints { get; set; } = Array.Empty<CharacterArcPoint>();
    public IReadOnlyList<RelationshipEvent> RelationshipEvents { get; set; } = Array.Empty<RelationshipEvent>();
    public IReadOnlyList<CharacterKnowledgeItem> KnowledgeEvents { get; set; } = Array.Empty<CharacterKnowledgeItem>();
    public IReadOnlyList<DynamicsIssue> Issues { get; set; } = Array.Empty<DynamicsIssue>();
}

/// <summary>
/// Relationship starts as a new CharacterRelationship, so it is non-null before one is assigned.
/// </summary>
public sealed class RelationshipEvolutionViewModel
{
    public Project Project { get; set; } = new Project();
    public CharacterRelationship Relationship { get; set; } = new CharacterRelationship();
    public IReadOnlyList<RelationshipProgressionPoint> Events { get; set; } = Array.Empty<RelationshipProgressionPoint>();
    public IReadOnlyList<DynamicsIssue> Issues { get; set; } = Array.Empty<DynamicsIssue>();
}

public sealed class KnowledgeTimelineViewModel
{
    public Project Project { get; set; } = new Project();
    public Character Character { get; set; } = new Character();
    public IReadOnlyList<CharacterKnowledgeItem> KnowledgeEvents { get; set; } = Array.Empty<CharacterKnowledgeItem>();
    public IReadOnlyList<DynamicsIssue> Issues { get; set; } = Array.Empty<DynamicsIssue>();
}

/// <summary>
/// The project-wide model has no single character or relationship, only pairing summaries and
/// issues; both collections default to empty arrays.
/// </summary>
public sealed class StoryDynamicsViewModel
{
    public Project Project { get; set; } = new Project();
    public IReadOnlyList<CharacterPairingSummary> Pairings { get; set; } = Array.Empty<CharacterPairingSummary>();
    public IReadOnlyList<DynamicsIssue> Issues { get; set; } = Array.Empty<DynamicsIssue>();
}
