using PriraTix.JalsaBex.Addins.Common.ViewModels;

namespace PriraTix.JalsaBex.Addins.Common.Models.Schedule;

/// <summary>
/// Options of a daily schedule.
/// </summary>
public class ScheduleDailyModel : ViewModel
{
    private short dailyRecurEveryDays;

    public ScheduleDailyModel()
    {
        // One day by default. The setter does no range check, so 0 or a negative value is accepted
        // here.
        DailyRecurEveryDays = 1;
    }

    /// <summary>
    /// Number of days between runs.
    /// </summary>
    public short DailyRecurEveryDays
    {
        get => dailyRecurEveryDays;
        set
        {
            if (value == dailyRecurEveryDays)
            {
                return;
            }
            dailyRecurEveryDays = value;
            OnPropertyChanged(nameof(DailyRecurEveryDays));
        }
    }
}
