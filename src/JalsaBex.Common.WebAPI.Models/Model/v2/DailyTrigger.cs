using System;

namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
    public class DailyTrigger
    {
        /// <summary>
        /// First run; the following runs come every Recurrence days.
        /// </summary>
        public DateTime StartDateTime { get; set; }

        /// <summary>
        /// Number of days between runs.
        /// </summary>
        public int Recurrence { get; set; }
    }
}
