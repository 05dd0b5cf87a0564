/*
 * Feeds a writer dashboard: a nullable ProjectID with its options, four scene lists sharing the
 * WriterDashboardScene row type, and story bible reminders, each empty by default.
 */
using Microsoft.AspNetCore.Mvc.Rendering;
using PlotLine.Models;

namespace PlotLine.ViewModels;

public sealed class WriterDashboardViewModel
{
    /// <summary>
    /// Nullable, so the dashboard model can be built with no project selected.
    /// </summary>
    public int? ProjectID { get; set; }
    public IReadOnlyList<SelectListItem> ProjectOptions { get; set; } = Array.Empty<SelectListItem>();
    public IReadOnlyList<WriterDashboardScene> ContinueWriting { get; set; } = Array.Empty<WriterDashboardScene>();
    public IReadOnlyList<WriterDashboardScene> NeedsAttention { get; set; } = Array.Empty<WriterDashboardScene>();
    public IReadOnlyList<WriterDashboardScene> RevisionQueue { get; set; } = Array.Empty<WriterDashboardScene>();
    public IReadOnlyList<WriterDashboardScene> PolishingQueue { get; set; } = Array.Empty<WriterDashboardScene>();
    public IReadOnlyList<StoryBibleAttentionItem> StoryHealthReminders { get; set; } = Array.Empty<StoryBibleAttentionItem>();
}
