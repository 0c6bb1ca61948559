using Microsoft.Win32.TaskScheduler;

namespace PriraTix.JalsaBex.Addins.Common.Models.Schedule;

/// <summary>
/// A day of the week offered by the schedule views.
/// </summary>
public class DayInWeekModel
{
    public string Name { get; set; }

    /// <summary>
    /// AllDays for the select-all item, a single day otherwise.
    /// </summary>
    public DaysOfTheWeek DaysOfTheWeek { get; set; }

    /// <summary>
    /// True for the item that selects every day.
    /// </summary>
    public bool IsAllSelected { get; set; }
}
