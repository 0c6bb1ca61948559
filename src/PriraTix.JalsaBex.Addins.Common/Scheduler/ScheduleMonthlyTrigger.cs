/*
 * Plain data holder for a monthly schedule: months, day-of-month numbers, week-of-month and
 * weekday selections, a day-of-week mode flag, and last-day and last-week flags. It uses the Task
 * Scheduler library's enum types. The constructor starts each list empty, never null.
 */
using System.Collections.Generic;
using Microsoft.Win32.TaskScheduler;

namespace PriraTix.JalsaBex.Addins.Common.Scheduler
{ 
  public class ScheduleMonthlyTrigger
   {
       public ScheduleMonthlyTrigger()
       {
           MonthsOfYear = new List<MonthsOfTheYear>();
           DaysOfMonth = new List<int>();
           WhichWeekOfTheMonth = new List<WhichWeek>();
           DaysOfWeek = new List<DaysOfTheWeek>();
       }

       public bool IsAMonthlyDayOfWeekSchedule { get; set; }

       public List<MonthsOfTheYear> MonthsOfYear { get; set; }
       public bool RunOnLastDayOfMonth { get; set; }

       public bool RunOnLastWeekOfMonth { get; set; }
       public List<int> DaysOfMonth { get; set; }
       public List<WhichWeek> WhichWeekOfTheMonth { get; set; }
       public List<DaysOfTheWeek> DaysOfWeek { get; set; }
   }
}
