/*
 * Holds the values posted to place a character in a scene. The character, role, presence, location
 * and return IDs may each be missing.
 */
using PlotLine.Models;

namespace PlotLine.ViewModels;

public sealed class TimelineSceneCharacterDropViewModel
{
    public int SceneID { get; set; }
    public int? CharacterID { get; set; }
    public int? RoleInSceneTypeID { get; set; }
    public int? PresenceTypeID { get; set; }
    public int? LocationID { get; set; }
    public int? ReturnProjectID { get; set; }
    public int? ReturnBookID { get; set; }
}
