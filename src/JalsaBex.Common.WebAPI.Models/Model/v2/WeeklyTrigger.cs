/*
 * Trigger holding a start date and time and the day of the week it is tied to.
 */
using System;
using JalsaBex.Common.WebAPI.Models.Model.v2.Enums;

namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
    public class WeeklyTrigger
    {
        public DateTime StartDateTime { get; set; }

        public WeekDay DayOfWeek { get; set; }
    }
}
