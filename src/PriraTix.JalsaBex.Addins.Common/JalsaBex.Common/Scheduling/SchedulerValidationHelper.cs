namespace JalsaBex.Common.Scheduling;

/// <summary>
/// Checks that the days chosen for a monthly schedule exist in the months chosen.
/// </summary>
public static class SchedulerValidationHelper
{
    // A leap year: February 29 exists, the task runs on it in leap years.
    private const int LEAP_YEAR = 2000;

    /// <summary>
    /// True when every day exists in every month.
    /// </summary>
    /// <param name="months">Months, 1 (January) to 12.</param>
    /// <param name="days">Days of the month, 1 to 31.</param>
    public static bool IsSelectedMonthlyTriggerSelectionAllValid(List<int> months, List<int> days)
    {
        // Empty months or days give true. One day missing from one month gives false, e.g. day 31
        // with April.
        return months.All(month => days.All(day => DayExistsInMonth(month, day)));
    }

    /// <summary>
    /// True when at least one day exists in at least one month.
    /// </summary>
    /// <param name="months">Months, 1 (January) to 12.</param>
    /// <param name="days">Days of the month, 1 to 31.</param>
    public static bool IsAtLeastOneSelectedMonthlyTriggerSelectionValid(List<int> months, List<int> days)
    {
        // Empty lists give false. Month 2 with day 30 alone gives false.
        return months.Any(month => days.Any(day => DayExistsInMonth(month, day)));
    }

    private static bool DayExistsInMonth(int month, int day)
    {
        // DaysInMonth throws for a month outside 1 to 12. Day 29 passes for February.
        return day >= 1 && day <= DateTime.DaysInMonth(LEAP_YEAR, month);
    }
}
