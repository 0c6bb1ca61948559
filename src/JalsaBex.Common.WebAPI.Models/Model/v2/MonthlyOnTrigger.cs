using System;
using System.Collections.Generic;
using JalsaBex.Common.WebAPI.Models.Model.v2.Enums;

namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
    /// <summary>
    /// Runs on a day of a week of the month (the second Monday, the last Friday...) in the given months.
    /// </summary>
    public class MonthlyOnTrigger
    {
        public DateTime StartDateTime { get; set; }

        /// <summary>
        /// Together with WeekOfMonth, picks one day per month, such as the second Monday.
        /// </summary>
        public WeekDay DayOfWeek { get; set; }

        public WeekOfMonth WeekOfMonth { get; set; }

        /// <summary>
        /// Months, 1 (January) to 12.
        /// </summary>
        public List<int> Months { get; set; }
    }
}
