/*
 * Holds the settings of one scheduled IFC publish job and turns its schedule into web API trigger
 * models. Derived classes supply the serialized general configuration and the create-task request,
 * and can use the protected trigger helpers to build it. Each helper reads BeginTime as the
 * trigger start and one of the three schedule objects. It returns null when its schedule object is
 * absent and throws when a required list is null or empty. Private converters map the local day,
 * week and month enums onto the API's enums and month numbers, throwing NotSupportedException for
 * any value they do not handle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PriraTix.JalsaBex.Addins.Common.Models.Schedule;
using JalsaBex.Common.WebAPI.Models.Model.v2;
using JalsaBex.Common.WebAPI.Models.Model.v2.Enums;
using PriraTix.ComponentModel.Annotations.Extensions;
using Microsoft.Win32.TaskScheduler;
using DailyTrigger = JalsaBex.Common.WebAPI.Models.Model.v2.DailyTrigger;
using WeeklyTrigger = JalsaBex.Common.WebAPI.Models.Model.v2.WeeklyTrigger;

namespace PriraTix.JalsaBex.Addins.Common.Scheduler
{
    public abstract class IfcSchedulerJobBase
    {
        /// <summary>
        /// Schema version written by current code; ScheduleJobGeneralConfig reads a missing
        /// SchemaVersion as 1, so older stored jobs compare lower than this.
        /// </summary>
        public const int CURRENT_SCHEMA_VERSION = 2;

        /// <summary>
        /// Marks a job whose stored settings were upgraded to the current schema when loaded.
        /// </summary>
        public bool WasSchemaMigrated { get; set; }

        #region ConfigSerialized

        public int TaskId { get; set; }

        public int HubId { get; set; }

        public string HubKey { get; set; }

        public int ProjectId { get; set; }

        public bool IsDeleted { get; set; }

        public string Name { get; set; }

        public string ActionApplicationAbsoluteExePath { get; set; }

        public string JalsaBexEnvironmentId { get; set; }
        #endregion

        #region ToGeneralConfigSerialized

        public string DocumentFilePath { get; set; }

        public StatusType Status { get; set; }

        public DateTime BeginTime { get; set; }

        public DateTime EndTime { get; set; }

        public FrequencyType Frequency { get; set; }

        /// <summary>
        /// Created up front so the property is not null on a new instance.
        /// </summary>
        public SchedulerUser User { get; set; } = new SchedulerUser();

        /// <summary>
        /// Starts empty rather than null, so callers can enumerate or add without a null check.
        /// </summary>
        public List<SchedulingModelPublishConfiguration> SourceModels { get; set; } = new List<SchedulingModelPublishConfiguration>();

        public string IfcExportConfigurationJson { get; set; }

        public ScheduleDailyTrigger ScheduleDailyTrigger { get; set; }

        public ScheduleWeeklyTrigger ScheduleWeeklyTrigger { get; set; }

        public ScheduleMonthlyTrigger ScheduleMonthlyTrigger { get; set; }

        /// <summary>
        /// Produces the text stored as the job's general configuration; its format is left to the
        /// derived class.
        /// </summary>
        protected abstract string ToGeneralConfigSerialized();
        #endregion

        #region Trigger Helpers

        /// <summary>
        /// Maps DaysInterval onto Recurrence, e.g. an interval of 2 gives a trigger that fires
        /// every second day from BeginTime.
        /// </summary>
        protected DailyTrigger CreateDailyTrigger()
        {
            if (ScheduleDailyTrigger != null)
            {
                return new DailyTrigger()
                {
                    StartDateTime = this.BeginTime,
                    Recurrence = ScheduleDailyTrigger.DaysInterval,
                };
            }

            return null;
        }

        /// <summary>
        /// The week day is converted by matching the enum name as text, so the names of the two
        /// enums must line up.
        /// </summary>
        protected WeeklyTrigger CreateWeeklyTrigger()
        {
            if (ScheduleWeeklyTrigger != null)
            {
                return new WeeklyTrigger()
                {
                    StartDateTime = this.BeginTime,
                    DayOfWeek = EnumHelper<WeekDay>.Parse(ScheduleWeeklyTrigger.DaysOfTheWeek.ToString())
                };
            }

            return null;
        }

        /// <summary>
        /// DaysOfMonth is passed through unchecked; only MonthsOfYear is validated, since
        /// CreateMonths needs at least one month.
        /// </summary>
        protected MonthlyDaysTrigger CreateMonthlyDaysTrigger()
        {
            if (ScheduleMonthlyTrigger == null)
            {
                return null;
            }

            if (ScheduleMonthlyTrigger.MonthsOfYear == null)
            {
                throw new InvalidOperationException("MonthsOfYear must not be null.");
            }
            if (ScheduleMonthlyTrigger.MonthsOfYear.Count < 1)
            {
                throw new InvalidOperationException("MonthsOfYear must not be empty.");
            }

            return new MonthlyDaysTrigger()
            {
                StartDateTime = this.BeginTime,
                Days = ScheduleMonthlyTrigger.DaysOfMonth,
                Months = CreateMonths(ScheduleMonthlyTrigger.MonthsOfYear)
            };
        }

        /// <summary>
        /// Checks all three lists before building, then uses only the first entry of DaysOfWeek and
        /// of WhichWeekOfTheMonth, while every listed month is kept.
        /// </summary>
        protected MonthlyOnTrigger CreateMonthlyOnTrigger()
        {
            if (ScheduleMonthlyTrigger == null)
            {
                return null;
            }

            if (ScheduleMonthlyTrigger.DaysOfWeek == null)
            {
                throw new InvalidOperationException("DaysOfWeek must not be null.");
            }
            if (ScheduleMonthlyTrigger.DaysOfWeek.Count < 1)
            {
                throw new InvalidOperationException("DaysOfWeek must not be empty.");
            }
            if (ScheduleMonthlyTrigger.MonthsOfYear == null)
            {
                throw new InvalidOperationException("MonthsOfYear must not be null.");
            }
            if (ScheduleMonthlyTrigger.MonthsOfYear.Count < 1)
            {
                throw new InvalidOperationException("MonthsOfYear must not be empty.");
            }
            if (ScheduleMonthlyTrigger.WhichWeekOfTheMonth == null)
            {
                throw new InvalidOperationException("WhichWeekOfTheMonth must not be null.");
            }
            if (ScheduleMonthlyTrigger.WhichWeekOfTheMonth.Count < 1)
            {
                throw new InvalidOperationException("WhichWeekOfTheMonth must not be empty.");
            }

            // E.g. DaysOfWeek [Tuesday], WhichWeekOfTheMonth [LastWeek] and MonthsOfYear [March]
            // give a trigger for the last Tuesday of March.
            return new MonthlyOnTrigger()
            {
                StartDateTime = this.BeginTime,
                DayOfWeek = CreateWeekDay(ScheduleMonthlyTrigger.DaysOfWeek[0]),
                Months = CreateMonths(ScheduleMonthlyTrigger.MonthsOfYear),
                WeekOfMonth = CreateWeekOfMonth(ScheduleMonthlyTrigger.WhichWeekOfTheMonth[0])
            };
        }

        static global::JalsaBex.Common.WebAPI.Models.Model.v2.Enums.WeekOfMonth CreateWeekOfMonth(WhichWeek whichWeek)
        {
            switch (whichWeek)
            {
                case WhichWeek.FirstWeek:
                    return global::JalsaBex.Common.WebAPI.Models.Model.v2.Enums.WeekOfMonth.First;
                case WhichWeek.SecondWeek:
                    return global::JalsaBex.Common.WebAPI.Models.Model.v2.Enums.WeekOfMonth.Second;
                case WhichWeek.ThirdWeek:
                    return global::JalsaBex.Common.WebAPI.Models.Model.v2.Enums.WeekOfMonth.Third;
                case WhichWeek.FourthWeek:
                    return global::JalsaBex.Common.WebAPI.Models.Model.v2.Enums.WeekOfMonth.Fourth;
                case WhichWeek.LastWeek:
                    return global::JalsaBex.Common.WebAPI.Models.Model.v2.Enums.WeekOfMonth.Last;
                default:
                    throw new NotSupportedException(whichWeek.ToString());
            }
        }

        /// <summary>
        /// Turns month flags into month numbers 1 to 12; the HashSet drops repeats, so [January,
        /// AllMonths] yields twelve numbers, not thirteen.
        /// </summary>
        static List<int> CreateMonths(IEnumerable<MonthsOfTheYear> monthsOfTheYear)
        {
            var months = new HashSet<int>();

            foreach (MonthsOfTheYear moy in monthsOfTheYear)
            {
                switch (moy)
                {
                    case MonthsOfTheYear.January:
                        months.Add(1);
                        break;
                    case MonthsOfTheYear.February:
                        months.Add(2);
                        break;
                    case MonthsOfTheYear.March:
                        months.Add(3);
                        break;
                    case MonthsOfTheYear.April:
                        months.Add(4);
                        break;
                    case MonthsOfTheYear.May:
                        months.Add(5);
                        break;
                    case MonthsOfTheYear.June:
                        months.Add(6);
                        break;
                    case MonthsOfTheYear.July:
                        months.Add(7);
                        break;
                    case MonthsOfTheYear.August:
                        months.Add(8);
                        break;
                    case MonthsOfTheYear.September:
                        months.Add(9);
                        break;
                    case MonthsOfTheYear.October:
                        months.Add(10);
                        break;
                    case MonthsOfTheYear.November:
                        months.Add(11);
                        break;
                    case MonthsOfTheYear.December:
                        months.Add(12);
                        break;
                    // AllMonths adds every month number, overlapping harmlessly with any single
                    // months already in the set.
                    case MonthsOfTheYear.AllMonths:
                        foreach (var month in Enumerable.Range(1, 12))
                        {
                            months.Add(month);
                        }
                        break;
                    default:
                        // An unmapped enum value stops the whole conversion instead of being
                        // skipped.
                        throw new NotSupportedException(moy.ToString());
                }
            }

            return months.ToList();
        }

        static WeekDay CreateWeekDay(DaysOfTheWeek daysOfWeek)
        {
            switch (daysOfWeek)
            {
                case DaysOfTheWeek.Monday:
                    return global::JalsaBex.Common.WebAPI.Models.Model.v2.Enums.WeekDay.Monday;
                case DaysOfTheWeek.Tuesday:
                    return global::JalsaBex.Common.WebAPI.Models.Model.v2.Enums.WeekDay.Tuesday;
                case DaysOfTheWeek.Wednesday:
                    return global::JalsaBex.Common.WebAPI.Models.Model.v2.Enums.WeekDay.Wednesday;
                case DaysOfTheWeek.Thursday:
                    return global::JalsaBex.Common.WebAPI.Models.Model.v2.Enums.WeekDay.Thursday;
                case DaysOfTheWeek.Friday:
                    return global::JalsaBex.Common.WebAPI.Models.Model.v2.Enums.WeekDay.Friday;
                case DaysOfTheWeek.Saturday:
                    return global::JalsaBex.Common.WebAPI.Models.Model.v2.Enums.WeekDay.Saturday;
                case DaysOfTheWeek.Sunday:
                    return global::JalsaBex.Common.WebAPI.Models.Model.v2.Enums.WeekDay.Sunday;
                default:
                    throw new NotSupportedException(daysOfWeek.ToString());
            }
        }
        #endregion

        public abstract CreateIfcPublishTask ToApiCreateAutomatedTask();
    }
}
