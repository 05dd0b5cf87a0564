/*
 * A character in a project, with optional name, physical and age details and a flag for the
 * quick-add bar.
 */
namespace PlotLine.Models;

public sealed class Character
{
    public int CharacterID { get; set; }
    public int ProjectID { get; set; }
    public string CharacterName { get; set; } = string.Empty;
    public string? ShortName { get; set; }
    public string? Sex { get; set; }
    public DateTime? BirthDate { get; set; }
    /// <summary>
    /// Age is held as a number at series start, with an optional reference scene, alongside an
    /// optional birth date.
    /// </summary>
    public int? AgeAtSeriesStart { get; set; }
    public int? AgeReferenceSceneID { get; set; }
    public string? Height { get; set; }
    public string? EyeColour { get; set; }
    public int? CharacterImportance { get; set; }
    public bool ShowInQuickAddBar { get; set; }
    public string? DefaultDescription { get; set; }
}
