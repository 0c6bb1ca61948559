using Microsoft.Win32.TaskScheduler;

namespace PriraTix.JalsaBex.Addins.Common.Models.Schedule;

/// <summary>
/// A month offered by the schedule views.
/// </summary>
public class MonthInYearModel
{
    public string Name { get; set; }

    /// <summary>
    /// 1 (January) to 12; 0 for the item that selects every month.
    /// </summary>
    public int Position { get; set; }

    /// <summary>
    /// AllMonths for the select-all item. Only Position is used by validation, where 0 is left out.
    /// </summary>
    public MonthsOfTheYear MonthsOfTheYear { get; set; }

    /// <summary>
    /// True for the item that selects every month.
    /// </summary>
    public bool IsAllSelected { get; set; }
}
