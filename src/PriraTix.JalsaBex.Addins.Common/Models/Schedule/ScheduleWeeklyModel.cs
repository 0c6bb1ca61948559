/*
 * Holds the weekly schedule choices: an interval in weeks, the seven day items and a selection
 * list trimmed to one day. The constructor fills the day list and subscribes to selection changes.
 * When a second day is added, the handler later removes the others on the dispatcher.
 * ValidateModel throws when no day is chosen, and GetTaskDaysOfTheWeek folds the selection into
 * Task Scheduler flags.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Threading;
using PriraTix.JalsaBex.Addins.Common.Properties;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using JalsaBex.Common.Scheduling;
using DaysOfTheWeek = Microsoft.Win32.TaskScheduler.DaysOfTheWeek;

namespace PriraTix.JalsaBex.Addins.Common.Models.Schedule;

/// <summary>
/// Options of a weekly schedule: the interval in weeks and the day of the week.
/// One day only, as the Web API's weekly trigger holds one day.
/// </summary>
public class ScheduleWeeklyModel : ViewModel
{
    private short weeklyRecurEveryWeeks;
    private ObservableCollection<DayInWeekModel> daysInWeeks;
    private ObservableCollection<DayInWeekModel> selectedDaysInWeeks;

    public ScheduleWeeklyModel()
    {
        // Set through the property, so the change notification fires; 1 differs from the field's
        // initial 0.
        WeeklyRecurEveryWeeks = 1;

        // Sunday comes first, and each item carries a single Task Scheduler flag.
        DaysInWeeks = new ObservableCollection<DayInWeekModel>
        {
            new DayInWeekModel { Name = Resources.ScheduleWindow_Sunday, DaysOfTheWeek = DaysOfTheWeek.Sunday },
            new DayInWeekModel { Name = Resources.ScheduleWindow_Monday, DaysOfTheWeek = DaysOfTheWeek.Monday },
            new DayInWeekModel { Name = Resources.ScheduleWindow_Tuesday, DaysOfTheWeek = DaysOfTheWeek.Tuesday },
            new DayInWeekModel { Name = Resources.ScheduleWindow_Wednesday, DaysOfTheWeek = DaysOfTheWeek.Wednesday },
            new DayInWeekModel { Name = Resources.ScheduleWindow_Thursday, DaysOfTheWeek = DaysOfTheWeek.Thursday },
            new DayInWeekModel { Name = Resources.ScheduleWindow_Friday, DaysOfTheWeek = DaysOfTheWeek.Friday },
            new DayInWeekModel { Name = Resources.ScheduleWindow_Saturday, DaysOfTheWeek = DaysOfTheWeek.Saturday }
        };

        SelectedDaysInWeeks = new ObservableCollection<DayInWeekModel>();
        // The handler is attached to this instance only, so a collection assigned later through
        // the setter is not trimmed.
        SelectedDaysInWeeks.CollectionChanged += SelectedDaysInWeeks_CollectionChanged;
    }

    /// <summary>
    /// Number of weeks between runs.
    /// </summary>
    public short WeeklyRecurEveryWeeks
    {
        get => weeklyRecurEveryWeeks;
        set
        {
            if (value == weeklyRecurEveryWeeks)
            {
                return;
            }
            weeklyRecurEveryWeeks = value;
            OnPropertyChanged(nameof(WeeklyRecurEveryWeeks));
        }
    }

    public ObservableCollection<DayInWeekModel> DaysInWeeks
    {
        get => daysInWeeks;
        set
        {
            daysInWeeks = value;
            OnPropertyChanged(nameof(DaysInWeeks));
        }
    }

    public ObservableCollection<DayInWeekModel> SelectedDaysInWeeks
    {
        get => selectedDaysInWeeks;
        set
        {
            selectedDaysInWeeks = value;
            OnPropertyChanged(nameof(SelectedDaysInWeeks));
        }
    }

    public void ValidateModel()
    {
        // An empty selection would make GetTaskDaysOfTheWeek return 0, meaning no day.
        if (SelectedDaysInWeeks.Count == 0)
        {
            throw new ScheduleTriggerValidationException(Resources.ScheduleWindow_ErrorMessage_SelectOnWichDaysOfTheWeek);
        }
    }

    /// <summary>
    /// The selected day as Task Scheduler flags.
    /// </summary>
    public DaysOfTheWeek GetTaskDaysOfTheWeek()
    {
        // Seeded with 0, so an empty selection gives no flags instead of throwing. For example,
        // Monday alone yields DaysOfTheWeek.Monday.
        return SelectedDaysInWeeks.Aggregate((DaysOfTheWeek)0, (days, day) => days | day.DaysOfTheWeek);
    }

    private void SelectedDaysInWeeks_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        // Keep only the day just selected
        if (e.Action == NotifyCollectionChangedAction.Add && SelectedDaysInWeeks.Count > 1)
        {
            // Deferred at background priority because ObservableCollection can reject changes made
            // from inside its own CollectionChanged handling. The removal runs after the current
            // add has finished.
            Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                // With Monday selected, adding Friday leaves just Friday.
                var newDayInWeek = e.NewItems.OfType<DayInWeekModel>().FirstOrDefault();
                if (newDayInWeek != null)
                {
                    // ToList copies the items to remove first, because removing while enumerating
                    // the same collection would throw.
                    foreach (var day in SelectedDaysInWeeks.Where(dw => dw != newDayInWeek).ToList())
                    {
                        SelectedDaysInWeeks.Remove(day);
                    }
                }
            }));
        }
    }
}
