namespace PriraTix.JalsaBex.Addins.Common.Models.Schedule;

/// <summary>
/// A day of the month (1 to 31) offered by the schedule views.
/// </summary>
public class DayInMonthModel
{
    /// <summary>
    /// The day number as text.
    /// </summary>
    public string Name { get; set; }

    public int Number { get; set; }
}
