/*
 * Trigger for a single run, holding only its start date and time.
 */
using System;

namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
    public class OneTimeTrigger
    {
        public DateTime StartDateTime { get; set; }
    }
}
