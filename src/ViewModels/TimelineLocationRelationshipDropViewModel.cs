using PlotLine.Models;

namespace PlotLine.ViewModels;

public sealed class TimelineLocationRelationshipDropViewModel
{
    public int ProjectID { get; set; }
    public int? ReturnBookID { get; set; }
}
