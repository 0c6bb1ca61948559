/*
 * Checks how a scheduled IFC job becomes a Task Scheduler trigger for each frequency. A minimal
 * job subclass fills in only the abstract members. Each test sets the frequency and its matching
 * trigger settings, maps the job, and asserts the trigger type and the fields copied onto it.
 */
using System;
using System.Collections.Generic;
using JalsaBex.Common.Scheduling;
using JalsaBex.Common.WebAPI.Models.Model.v2.Enums;
using Microsoft.Win32.TaskScheduler;
using PriraTix.JalsaBex.Addins.Common.Scheduler;
using Xunit;

namespace JalsaBex.Tests.Scheduling
{
    /// <summary>The Windows task's trigger that the job manager builds from a scheduled job.</summary>
    public class TriggerMappingTests
    {
        /// <summary>
        /// The serialization members return null, and the trigger mapping asserted below works
        /// without them.
        /// </summary>
        private sealed class Job : IfcSchedulerJobBase
        {
            protected override string ToGeneralConfigSerialized() => null;

            public override JalsaBex.Common.WebAPI.Models.Model.v2.CreateIfcPublishTask ToApiCreateAutomatedTask() => null;
        }

        /// <summary>
        /// These are the start and end boundaries that the mapped triggers are compared against.
        /// </summary>
        private static readonly DateTime Begin = new(2027, 1, 4, 22, 0, 0), End = new(2027, 12, 31, 23, 0, 0);

        /// <summary>
        /// Task id 9 becomes the trigger's Id as the text "9", as the one-time case checks.
        /// </summary>
        private static Job NewJob(FrequencyType frequency) => new() { TaskId = 9, Frequency = frequency, BeginTime = Begin, EndTime = End };

        [Fact]
        public void OneTimeDailyAndWeekly_KeepTheirIntervalDaysAndBoundaries()
        {
            // One-time maps to a TimeTrigger whose boundaries are the job's begin and end times.
            var once = Assert.IsType<TimeTrigger>(NewJob(FrequencyType.OneTime).MapToWindowsSchedulerTrigger());
            Assert.Equal(("9", Begin, End), (once.Id, once.StartBoundary, once.EndBoundary));

            var daily = NewJob(FrequencyType.Daily);
            daily.ScheduleDailyTrigger = new ScheduleDailyTrigger { DaysInterval = 3 };
            // Daily copies DaysInterval unchanged, so 3 means every third day.
            Assert.Equal(3, Assert.IsType<DailyTrigger>(daily.MapToWindowsSchedulerTrigger()).DaysInterval);

            var weekly = NewJob(FrequencyType.Weekly);
            weekly.ScheduleWeeklyTrigger = new ScheduleWeeklyTrigger { WeeksInterval = 2, DaysOfTheWeek = DaysOfTheWeek.Monday | DaysOfTheWeek.Friday };
            var weeklyTrigger = Assert.IsType<WeeklyTrigger>(weekly.MapToWindowsSchedulerTrigger());
            // Several weekdays fold into one flags value, and the weekly trigger also keeps the
            // job's begin time as its start.
            Assert.Equal((2, DaysOfTheWeek.Monday | DaysOfTheWeek.Friday, Begin), (weeklyTrigger.WeeksInterval, weeklyTrigger.DaysOfWeek, weeklyTrigger.StartBoundary));
        }

        [Fact]
        public void Monthly_ByDaysOfTheMonth_OrByWeekdaysOfChosenWeeks()
        {
            var byDays = NewJob(FrequencyType.Monthly);
            byDays.ScheduleMonthlyTrigger = new ScheduleMonthlyTrigger
            {
                DaysOfMonth = new List<int> { 1, 15 },
                RunOnLastDayOfMonth = true,
                MonthsOfYear = new List<MonthsOfTheYear> { MonthsOfTheYear.January, MonthsOfTheYear.July },
            };
            // The days of the month stay a list of numbers, while the months are OR-ed into one
            // flags value: January and July become January | July.
            var monthly = Assert.IsType<MonthlyTrigger>(byDays.MapToWindowsSchedulerTrigger());
            Assert.Equal(new[] { 1, 15 }, monthly.DaysOfMonth);
            Assert.Equal((true, MonthsOfTheYear.January | MonthsOfTheYear.July), (monthly.RunOnLastDayOfMonth, monthly.MonthsOfYear));

            var byWeekday = NewJob(FrequencyType.Monthly);
            // Setting IsAMonthlyDayOfWeekSchedule switches the mapping to a MonthlyDOWTrigger.
            // There, both the weekdays and the weeks of the month are folded into flags.
            byWeekday.ScheduleMonthlyTrigger = new ScheduleMonthlyTrigger
            {
                IsAMonthlyDayOfWeekSchedule = true,
                MonthsOfYear = new List<MonthsOfTheYear> { MonthsOfTheYear.AllMonths },
                DaysOfWeek = new List<DaysOfTheWeek> { DaysOfTheWeek.Tuesday, DaysOfTheWeek.Thursday },
                WhichWeekOfTheMonth = new List<WhichWeek> { WhichWeek.FirstWeek, WhichWeek.ThirdWeek },
            };
            var dow = Assert.IsType<MonthlyDOWTrigger>(byWeekday.MapToWindowsSchedulerTrigger());
            Assert.Equal((DaysOfTheWeek.Tuesday | DaysOfTheWeek.Thursday, WhichWeek.FirstWeek | WhichWeek.ThirdWeek, MonthsOfTheYear.AllMonths),
                (dow.DaysOfWeek, dow.WeeksOfMonth, dow.MonthsOfYear));

            // Emptying the week list on the same job leaves the day-of-week schedule incomplete,
            // so mapping throws instead of building a trigger.
            byWeekday.ScheduleMonthlyTrigger.WhichWeekOfTheMonth.Clear();
            Assert.Throws<ScheduleTriggerValidationException>(() => byWeekday.MapToWindowsSchedulerTrigger());
        }
    }
}
