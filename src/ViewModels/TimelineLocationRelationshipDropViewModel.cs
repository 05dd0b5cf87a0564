/*
 * Holds the values posted to link two locations: the pair and its relationship type, whether the
 * link runs both ways, five separate hearing, sight and travel flags, free notes and an optional
 * book to return to.
 */
using PlotLine.Models;

namespace PlotLine.ViewModels;

public sealed class TimelineLocationRelationshipDropViewModel
{
    public int ProjectID { get; set; }
    public int FromLocationID { get; set; }
    public int ToLocationID { get; set; }
    public int LocationRelationshipTypeID { get; set; }
    public bool IsBidirectional { get; set; }
    public bool CanHearNormalSpeech { get; set; }
    public bool CanHearLoudNoise { get; set; }
    public bool CanSeeMovement { get; set; }
    public bool CanSeeClearly { get; set; }
    public bool CanTravelDirectly { get; set; }
    public string? Notes { get; set; }
    public int? ReturnBookID { get; set; }
}
