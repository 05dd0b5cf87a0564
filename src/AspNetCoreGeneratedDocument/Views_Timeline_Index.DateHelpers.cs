/*
 * Works out per-day marks for the timeline's danger box, plus a few counts, from the page's
 * TimelineViewModel. TimelineBoxWithDangerItems walks a run of day indexes and folds each one into
 * a 39-slot row, marking it live or chat. It also records where endDate falls and adds a vertical
 * line and a month entry at the start of each row. It reads chatDates, which GetChatDates fills.
 * It writes into dangerVerticalLines and monthCountByDate, which must already be created.
 */
#pragma warning disable 1591
#nullable enable

namespace AspNetCoreGeneratedDocument
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    using PlotLine.Models;
    using PlotLine.ViewModels;

    internal sealed partial class Views_Timeline_Index : Microsoft.AspNetCore.Mvc.Razor.RazorPage<TimelineViewModel>
    {
        /// <summary>
        /// One CSS class per slot of a 39-day row; slots that are never marked stay null.
        /// </summary>
        public string?[] globalDangerDateClasses = new string?[39];
        public List<int>? dangerVerticalLines = null;
        public Dictionary<int, DangerMonthInfo>? monthCountByDate = null;
        public List<int>? dangerMonths = null;
        private List<ChatDate>? chatDates = null;

        
        /// <summary>
        /// The first day's distance from the model's base date counts 365 days per year. Example:
        /// BaseYear 2, BaseDayInYear 10, startYear 1 and startDay 4 give 365 + 6 = 371. With
        /// dangerDayCount 5, the loop then covers t = 371 to 375.
        /// </summary>
        public void TimelineBoxWithDangerItems(int startYear ,int startDay ,int dangerDayCount)
        {

            var endDayFromNow = (Model.BaseYear - startYear) * 365 + (Model.BaseDayInYear - startDay);
            var endDay = endDayFromNow + dangerDayCount;

            for (var t = endDayFromNow; t < endDay; t++)
            {
                // Flooring a decimal keeps remainder between 0 and 38 even for negative t. For
                // example, t = 80 gives week 2 and remainder 2, while t = -1 gives week -1 and
                // remainder 38.
                var week = (int)Math.Floor((decimal)t / 39);
                var remainder = t - week * 39;

                // A live mark wins over a chat mark: a day at or after BaseDay is never checked
                // against the chat dates. While chatDates is null, the ?. yields null, which is
                // not true, so no chat mark is set.
                if (Model.BaseDay <= t)
                {
                    globalDangerDateClasses[remainder] = "live-date";
                }
                else if (chatDates?.Any(c => c.DayDifference == Model.MaxDayDifferenceFromToday - t) == true)
                {
                    globalDangerDateClasses[remainder] = "chat-date";
                }

                // endDate must be assigned before this method runs, since its DayDifference is
                // read for every day.
                if (t == endDate.DayDifference)
                {
                    endDateWeek = week;
                    endDateDay = remainder;
                }

                // Within one call t only rises, so each week meets remainder 0 at most once and
                // its key is added once. Dictionary.Add throws if the week is already present.
                if (remainder == 0)
                {
                    dangerVerticalLines?.Add(-8 + 208 * (week % 3));
                    monthCountByDate!.Add(week, new DangerMonthInfo());
                }
            }
        }

        private int endDateWeek;
        private int endDateDay;
        private ChatDate endDate = null!;

        /// <summary>
        /// Counts the days strictly after BaseDay and no later than MaxDayDifferenceFromToday.
        /// Example: BaseDay 10, MaxDayDifferenceFromToday 20 and days 10, 11, 20, 21 give 2. An
        /// empty array gives 0.
        /// </summary>
        public int countDays(int[] dayArray)
        {
            Console.WriteLine(dayArray);
            int result = 0;
            foreach (var date in dayArray)
            {
                if (Model.BaseDay >= date)
                {
                    continue;
                }
                if (Model.MaxDayDifferenceFromToday < date)
                {
                    continue;
                }
                result++;
            }
            return result;
        }
        /// <summary>
        /// Builds running totals of dangerMonths and returns the last one, which is their sum. For
        /// example, 3, 4, 5 become 3, 7, 12 and the result is 12. An empty list gives 0 through
        /// LastOrDefault. The totals are int, so unchecked overflow wraps around.
        /// </summary>
        public int GetMonth()
        {
            var i = 0;
            var result = new int[dangerMonths!.Count];
            foreach (var mon in dangerMonths)
            {
                result[i] = mon;
                if (i > 0)
                {
                    result[i] += result[i - 1];
                }
                i++;
            }
            return result.LastOrDefault();
        }

        public int globalResolution = 2990;

        public int globalScrollLength = 1480;

        
        private int GetChatDates()
        {
            // Sorted latest DayDifference first; this is the list TimelineBoxWithDangerItems
            // searches for chat days.
            chatDates = Model.ChatDates.OrderByDescending(c => c.DayDifference).ToList();
            return 0;
        }

        public int y;
        public int z = 0;
    }
}
#pragma warning restore 1591
