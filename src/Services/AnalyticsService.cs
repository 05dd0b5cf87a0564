/*
 * Builds the story-health analytics page for a project, optionally narrowed to one book and to a
 * chapter and scene range. The repository returns aggregated data, and the service adds book
 * dropdown options, per-metric graphs and pacing review notes. Graphs and notes both group metric
 * points by metric name and order them by global scene index, so runs can cross chapter
 * boundaries. Pacing notes come from scanning each metric for long runs of consecutive high values
 * and, for four named metrics, low values too.
 */
using Microsoft.AspNetCore.Mvc.Rendering;
using PlotLine.Data;
using PlotLine.Models;
using PlotLine.ViewModels;

namespace PlotLine.Services;

public sealed class AnalyticsService(IProjectRepository projects, IBookRepository books, IAnalyticsRepository analytics) : IAnalyticsService
{
    /// <summary>
    /// Returns null when the project does not exist; otherwise the filter arguments are both passed
    /// to the repository and echoed into the view model so the page can redisplay them.
    /// </summary>
    public async Task<AnalyticsViewModel?> GetStoryHealthAsync(int projectId, int? bookId, decimal? startChapterNumber, decimal? endChapterNumber, decimal? startSceneNumber, decimal? endSceneNumber)
    {
        var project = await projects.GetAsync(projectId);
        if (project == null)
        {
            return null;
        }

        var data = await analytics.GetStoryHealthAsync(projectId, bookId, startChapterNumber, endChapterNumber, startSceneNumber, endSceneNumber);
        return new AnalyticsViewModel
        {
            Project = project,
            BookID = bookId,
            StartChapterNumber = startChapterNumber,
            EndChapterNumber = endChapterNumber,
            StartSceneNumber = startSceneNumber,
            EndSceneNumber = endSceneNumber,
            BookOptions = (await books.ListByProjectAsync(projectId)).Select(x => new SelectListItem($"Book {x.BookNumber}: {x.BookTitle}", x.BookID.ToString(), x.BookID == bookId)).ToList(),
            MetricGraphs = data.MetricPoints.GroupBy(x => x.MetricName).Select(x => new AnalyticsMetricGraphViewModel { MetricName = x.Key, Points = x.OrderBy(p => p.GlobalSceneIndex).ToList() }).ToList(),
            RevisionSummary = data.RevisionSummary,
            RevisionAttentionScenes = data.RevisionAttentionScenes,
            PurposeSummary = data.PurposeSummary,
            SceneGaps = data.SceneGaps,
            ThreadHealth = data.ThreadHealth,
            AssetHealth = data.AssetHealth,
            WarningSeverityCounts = data.WarningSeverityCounts,
            WarningTypeCounts = data.WarningTypeCounts,
            WarningHotspots = data.WarningHotspots,
            PovSummary = data.PovSummary,
            MultiPovChapters = data.MultiPovChapters,
            CharacterAppearances = data.CharacterAppearances,
            BusyScenes = data.BusyScenes,
            LocationUsage = data.LocationUsage,
            PacingReviewNotes = BuildPacingNotes(data.MetricPoints)
        };
    }

    /// <summary>
    /// Notes are appended in metric-group order, with a metric's high runs before its low runs, and
    /// only the first twelve notes are kept.
    /// </summary>
    private static IReadOnlyList<AnalyticsReviewNote> BuildPacingNotes(IReadOnlyList<AnalyticsMetricPoint> points)
    {
        var notes = new List<AnalyticsReviewNote>();
        foreach (var metric in points.GroupBy(x => x.MetricName))
        {
            AddRuns(notes, metric.OrderBy(x => x.GlobalSceneIndex).ToList(), true);
            // Only these four metric names are also checked for long low runs; every other metric
            // gets high-run notes only.
            if (metric.Key == "Overall Intensity" || metric.Key == "Tension" || metric.Key == "Emotional Weight" || metric.Key == "Action")
            {
                AddRuns(notes, metric.OrderBy(x => x.GlobalSceneIndex).ToList(), false);
            }
        }

        return notes.Take(12).ToList();
    }

    /// <summary>
    /// A high run needs values of at least 8 over 6 or more consecutive points, and a low run needs
    /// values of at most 2 over 8 or more. For example, values 9, 8, 8, 9, 10, 8, 3 give six
    /// matches, which are flushed as one note when the 3 is reached.
    /// </summary>
    private static void AddRuns(List<AnalyticsReviewNote> notes, IReadOnlyList<AnalyticsMetricPoint> points, bool high)
    {
        var threshold = high ? 8 : 2;
        var minRun = high ? 6 : 8;
        var run = new List<AnalyticsMetricPoint>();
        foreach (var point in points)
        {
            var matched = high ? point.Value >= threshold : point.Value <= threshold;
            if (matched)
            {
                run.Add(point);
                continue;
            }

            // A non-matching point ends the current run, and the buffer is cleared so the next run
            // starts empty.
            FlushRun(notes, run, high, minRun);
            run.Clear();
        }

        // This final flush catches a run that lasts up to the last point, because no non-matching
        // point follows it to trigger a flush.
        FlushRun(notes, run, high, minRun);
    }

    /// <summary>
    /// Runs shorter than minRun are dropped. Because minRun is at least 6, run[0] and run[^1]
    /// always exist past this check. The note links to the last scene of the run and lists every
    /// value in order.
    /// </summary>
    private static void FlushRun(List<AnalyticsReviewNote> notes, IReadOnlyList<AnalyticsMetricPoint> run, bool high, int minRun)
    {
        if (run.Count < minRun)
        {
            return;
        }

        notes.Add(new AnalyticsReviewNote
        {
            MetricName = run[0].MetricName,
            SceneID = run[^1].SceneID,
            SceneRange = $"Ch {run[0].ChapterNumber} Scene {run[0].SceneNumber} to Ch {run[^1].ChapterNumber} Scene {run[^1].SceneNumber}",
            ValuePattern = string.Join(", ", run.Select(x => x.Value)),
            ReviewNote = high
                ? "Possible pacing issue: this stays intense for a long run. May need a recovery scene."
                : "Worth reviewing: this stays very low for a long run and may feel flat."
        });
    }
}
