using Microsoft.Win32.TaskScheduler;

namespace PriraTix.JalsaBex.Addins.Common.Scheduler
{
    public class ScheduleWeeklyTrigger
    {

        public ScheduleWeeklyTrigger()
        {
            // A new trigger runs every week until WeeksInterval is changed; DaysOfTheWeek keeps
            // its enum default.
            WeeksInterval = 1;
        }

        /// <summary>
        /// Gets or sets the days of week to schedule the task.
        /// </summary>
        public DaysOfTheWeek DaysOfTheWeek { get; set; }



        /// <summary>
        /// Sets the interval between the weeks the task runs. The value must be between 1 and 52.
        /// </summary>
        /// <value>Default value is 1.</value>
        public short WeeksInterval { get; set; }
 
    }
}
