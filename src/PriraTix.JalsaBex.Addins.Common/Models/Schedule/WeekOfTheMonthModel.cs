using Microsoft.Win32.TaskScheduler;

namespace PriraTix.JalsaBex.Addins.Common.Models.Schedule;

/// <summary>
/// A week of the month (first, ..., last) offered by the schedule views.
/// </summary>
public class WeekOfTheMonthModel
{
    /// <summary>
    /// Display text. WhichWeek is the value handed to Task Scheduler.
    /// </summary>
    public string Name { get; set; }

    public WhichWeek WhichWeek { get; set; }
}
