/*
 * Thrown when a scheduled task cannot run, e.g. when no stored scheduler password is found.
 */
using System;

namespace PriraTix.JalsaBex.Addins.Common.Scheduler
{
    public class ScheduleExecutionFailureException : Exception
    {
        public ScheduleExecutionFailureException(string message) : base(message) { }

        public ScheduleExecutionFailureException(string message, Exception innerException) : base(message, innerException) { }
    }
}
