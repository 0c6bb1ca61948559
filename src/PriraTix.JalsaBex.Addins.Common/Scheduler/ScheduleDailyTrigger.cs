namespace PriraTix.JalsaBex.Addins.Common.Scheduler
{
    /// <summary>
    /// Scheduler's Daily trigger.
    /// </summary>
    public class ScheduleDailyTrigger
    {
        /// <summary>
        /// Defaults to 1, so the task runs every day.
        /// </summary>
        public ScheduleDailyTrigger()
        {
            DaysInterval = 1;
        }

        /// <summary>
        /// Number of days between occurrences.
        /// </summary>
        public short DaysInterval { get; set; }
    }
}
