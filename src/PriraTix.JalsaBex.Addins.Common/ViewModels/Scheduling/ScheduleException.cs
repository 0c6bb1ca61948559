/*
 * Exception for scheduling failures whose message the schedule window shows to the user.
 */
using System;

namespace PriraTix.JalsaBex.Addins.Common.ViewModels.Scheduling;

public class ScheduleException : Exception
{
    public ScheduleException(string message) : base(message)
    {
    }
    
    public ScheduleException(string message, Exception innerException) : base(message, innerException)
    {
    }
}
