using System;
using System.Collections.Generic;

namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
    /// <summary>
    /// Runs on the given days of the given months.
    /// </summary>
    public class MonthlyDaysTrigger
    {
        /// <summary>
        /// Start of the trigger. Days and Months pick the dates from then on.
        /// </summary>
        public DateTime StartDateTime { get; set; }

        /// <summary>
        /// Days of the month, 1 to 31.
        /// </summary>
        public List<int> Days { get; set; }

        /// <summary>
        /// Months, 1 (January) to 12.
        /// </summary>
        public List<int> Months { get; set; }
    }
}
