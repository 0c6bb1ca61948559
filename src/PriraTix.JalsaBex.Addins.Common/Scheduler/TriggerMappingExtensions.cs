/*
 * Converts an IFC scheduler job into a trigger for the Microsoft.Win32.TaskScheduler library.
 * MapToWindowsSchedulerTrigger picks a trigger by the job's frequency: daily, weekly and monthly
 * map to their repeating trigger types, and any other value becomes a single TimeTrigger. Every
 * branch copies the job's begin and end times into the trigger's start and end boundaries. Monthly
 * jobs branch again on whether they name weekdays or calendar days. Their list settings are folded
 * into single flag values by merge helpers, which throw ScheduleTriggerValidationException when a
 * list is empty.
 */
using JalsaBex.Common.Scheduling;
using JalsaBex.Common.WebAPI.Models.Model.v2.Enums;
using Microsoft.Win32.TaskScheduler;

using System.Collections.Generic;
using System.Linq;

namespace PriraTix.JalsaBex.Addins.Common.Scheduler
{
    public static class TriggerMappingExtensions
    {
        /// <summary>
        /// Reads job.Frequency and only the schedule sub-object that matches it. Sub-objects for
        /// other frequencies are never touched.
        /// </summary>
        public static Trigger MapToWindowsSchedulerTrigger(this IfcSchedulerJobBase job)
        {
            return job.Frequency switch
            {
                FrequencyType.Daily => MapDailyTrigger(job),
                FrequencyType.Weekly => MapWeeklyTrigger(job),
                FrequencyType.Monthly => MapMonthlyTrigger(job),
                _ => new TimeTrigger
                {
                    Id = job.TaskId.ToString(),
                    StartBoundary = job.BeginTime,
                    EndBoundary = job.EndTime
                }
            };
        }

        private static DailyTrigger MapDailyTrigger(IfcSchedulerJobBase job)
        {
            // The constructor's interval of 1 is overwritten by the job's DaysInterval. For
            // example, a DaysInterval of 3 runs every third day.
            return new DailyTrigger(1)
            {
                Id = job.TaskId.ToString(),
                StartBoundary = job.BeginTime,
                EndBoundary = job.EndTime,
                DaysInterval = job.ScheduleDailyTrigger.DaysInterval,
            };
        }

        private static WeeklyTrigger MapWeeklyTrigger(IfcSchedulerJobBase job)
        {
            // The constructor's Sunday and interval of 1 are both replaced by the job's
            // DaysOfTheWeek and WeeksInterval in the initializer.
            return new WeeklyTrigger(DaysOfTheWeek.Sunday, 1)
            {
                Id = job.TaskId.ToString(),
                StartBoundary = job.BeginTime,
                EndBoundary = job.EndTime,
                WeeksInterval = job.ScheduleWeeklyTrigger.WeeksInterval,
                DaysOfWeek = job.ScheduleWeeklyTrigger.DaysOfTheWeek,
            };
        }

        private static Trigger MapMonthlyTrigger(IfcSchedulerJobBase job)
        {
            // True selects weekday-based scheduling, such as a Monday in the first week. False
            // selects numbered days of the month, such as the 1st and 15th.
            return job.ScheduleMonthlyTrigger.IsAMonthlyDayOfWeekSchedule
                ? MapMonthlyDayOfWeekTrigger(job)
                : MapMonthlyDaysOfMonthTrigger(job);
        }

        private static MonthlyDOWTrigger MapMonthlyDayOfWeekTrigger(IfcSchedulerJobBase job)
        {
            // The constructor's day, month and week values are all replaced by the merged flags
            // below. An empty list in any of the three throws during the initializer.
            return new MonthlyDOWTrigger(DaysOfTheWeek.Sunday, MonthsOfTheYear.AllMonths, WhichWeek.FirstWeek)
            {
                Id = job.TaskId.ToString(),
                StartBoundary = job.BeginTime,
                EndBoundary = job.EndTime,
                RunOnLastWeekOfMonth = job.ScheduleMonthlyTrigger.RunOnLastWeekOfMonth,
                MonthsOfYear = MergeMonthsOfTheYearFlags(job.ScheduleMonthlyTrigger.MonthsOfYear),
                DaysOfWeek = MergeDaysOfTheWeekFlags(job.ScheduleMonthlyTrigger.DaysOfWeek),
                WeeksOfMonth = MergeWeekOfMonthFlags(job.ScheduleMonthlyTrigger.WhichWeekOfTheMonth)
            };
        }

        private static MonthlyTrigger MapMonthlyDaysOfMonthTrigger(IfcSchedulerJobBase job)
        {
            // The constructor's day 1 and all months are replaced. The job's DaysOfMonth list is
            // copied into a new array, and the months are merged into one flags value.
            return new MonthlyTrigger(1, MonthsOfTheYear.AllMonths)
            {
                StartBoundary = job.BeginTime,
                EndBoundary = job.EndTime,
                RunOnLastDayOfMonth = job.ScheduleMonthlyTrigger.RunOnLastDayOfMonth,
                DaysOfMonth = job.ScheduleMonthlyTrigger.DaysOfMonth.ToArray(),
                MonthsOfYear = MergeMonthsOfTheYearFlags(job.ScheduleMonthlyTrigger.MonthsOfYear),
            };
        }

        private static WhichWeek MergeWeekOfMonthFlags(List<WhichWeek> weeksToMerge)
        {
            // Throwing here, before First() runs, reports the empty selection as a schedule
            // validation error. Without it, First() would throw InvalidOperationException instead.
            if (weeksToMerge.Count == 0)
            {
                throw new ScheduleTriggerValidationException("At least one week must be selected.");
            }

            // Starts from the first element and ORs in the rest. For example, FirstWeek and
            // ThirdWeek give one value with both week bits set.
            var mergedWeeks = weeksToMerge.First();
            foreach (var month in weeksToMerge.Skip(1))
            {
                mergedWeeks |= month;
            }

            return mergedWeeks;
        }

        private static DaysOfTheWeek MergeDaysOfTheWeekFlags(List<DaysOfTheWeek> valuesToMerge)
        {
            if (valuesToMerge.Count == 0)
            {
                throw new ScheduleTriggerValidationException("At least one day of the week must be selected.");
            }

            var mergedMonth = valuesToMerge.First();
            // This loop visits the first element again. ORing a flag with itself leaves it
            // unchanged, so the result is the union of all listed days.
            foreach (var month in valuesToMerge)
            {
                mergedMonth |= month;
            }

            return mergedMonth;
        }

        private static MonthsOfTheYear MergeMonthsOfTheYearFlags(List<MonthsOfTheYear> valuesToMerge)
        {
            if (valuesToMerge.Count == 0)
            {
                throw new ScheduleTriggerValidationException("At least one month must be selected.");
            }

            // For example, January and March merge into one flags value covering both months, with
            // duplicates having no further effect.
            var mergedMonths = valuesToMerge.First();
            foreach (var month in valuesToMerge.Skip(1))
            {
                mergedMonths |= month;
            }

            return mergedMonths;
        }
    }
}
