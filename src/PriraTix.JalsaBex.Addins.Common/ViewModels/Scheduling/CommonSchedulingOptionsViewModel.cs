/*
 * Holds the schedule form state (job name, start date and time, stop time and one of four
 * frequencies) and turns it into a scheduler job model. The four IsFrequency flags act like radio
 * buttons: setting one to true clears the other three and sets Frequency, and for daily, weekly or
 * monthly it also switches CurrentFrequencyModel to the matching child model registered in the
 * constructor. BuildSchedulerJobModelWithGenericInfo copies the common fields into a new job, then
 * reads the selected child model to fill a daily, weekly or monthly trigger; one-time jobs get no
 * trigger. Saving availability is re-announced whenever the name, date or time changes.
 */
using PriraTix.JalsaBex.Addins.Common.Models.Schedule;
using PriraTix.JalsaBex.Addins.Common.Scheduler;
using PriraTix.JalsaBex.Addins.Common.Utils;
using JalsaBex.Common.WebAPI.Models.Model.v2.Enums;
using JalsaBex.Common.Scheduling;
using System;
using System.Diagnostics;
using System.Linq;

namespace PriraTix.JalsaBex.Addins.Common.ViewModels.Scheduling;

public class CommonSchedulingOptionsViewModel : ViewModel
{
    private string jobName;
    private DateTime? startTime;
    private DateTime? startDate;
    private DateTime stopDateTime;
    private FrequencyType frequency;
    private bool isFrequencyOneTime;
    private bool isFrequencyDaily;
    private bool isFrequencyWeekly;
    private bool isFrequencyMonthly;

    /// <summary>
    /// Child model shown for the chosen recurring frequency; choosing one-time does not change it,
    /// so it keeps the last recurring model (null until one is chosen).
    /// </summary>
    private ViewModel currentFrequencyModel;
    private ScheduleDailyModel ScheduleDailyModel { get; }
    private ScheduleWeeklyModel ScheduleWeeklyModel { get; }
    private ScheduleMonthlyModel ScheduleMonthlyModel { get; }

    public ViewModel CurrentFrequencyModel
    {
        get => currentFrequencyModel;
        set
        {
            // Skips the change notification when the same model is assigned again.
            if (Equals(value, currentFrequencyModel))
            {
                return;
            }
            currentFrequencyModel = value;
            OnPropertyChanged(nameof(CurrentFrequencyModel));
        }
    }

    public string JobName
    {
        get => jobName;
        set
        {
            if (value == jobName)
            {
                return;
            }
            jobName = value;
            OnPropertyChanged(nameof(JobName));
            // IsSavingEnabled needs a non-blank name, so the view is told to re-read it as well.
            OnPropertyChanged(nameof(IsSavingEnabled));
        }
    }

    public DateTime MinSelectableDateTime { get; set; }

    public DateTime? StartTime
    {
        get => startTime;
        set
        {
            startTime = value;
            OnPropertyChanged(nameof(StartTime));
            OnPropertyChanged(nameof(IsSavingEnabled));
        }
    }

    /// <summary>
    /// For a one-time job dated today, the earliest pickable time is the next whole hour: at 14:35,
    /// DateTime.Now.AddHours(1).Hour is 15, giving 15:00. After 23:00 the hour wraps to 0, giving
    /// midnight. Any other date or frequency starts at midnight (the default TimeSpan).
    /// </summary>
    public TimeSpan SelectableTimeRangeStart
    {
        get
        {
            if (IsFrequencyOneTime)
            {
                return StartDate.Equals(DateTime.Today) ? TimeSpan.FromHours(DateTime.Now.AddHours(1).Hour) : default;
            }
            return default;
        }
    }

    public static TimeSpan SelectableTimeRangeEnd => new(23, 0, 0);

    public DateTime? StartDate
    {
        get => startDate;
        set
        {
            startDate = value;
            OnPropertyChanged(nameof(StartDate));
            OnPropertyChanged(nameof(IsSavingEnabled));
            // The earliest pickable time depends on whether the date is today, so it is
            // re-announced.
            OnPropertyChanged(nameof(SelectableTimeRangeStart));
        }
    }

    /// <summary>
    /// Adds the time of day of startTime to startDate as is, so a start date at midnight plus a
    /// time of 09:30 gives that day at 09:30. Both must be set; reading Value on a null throws
    /// InvalidOperationException.
    /// </summary>
    private DateTime StartDateTime
    {
        get
        {
            var datePart = startDate!.Value;
            return datePart.Add(startTime!.Value.TimeOfDay);
        }
    }

    public DateTime StopDateTime
    {
        get => stopDateTime;
        set
        {
            stopDateTime = value;
            OnPropertyChanged(nameof(StopDateTime));
        }
    }

    public bool IsFrequencyOneTime
    {
        get => isFrequencyOneTime;
        set
        {
            isFrequencyOneTime = value;
            // Clearing the other flags with false does not recurse, because each setter only acts
            // when its new value is true; setting a flag to false selects no other frequency.
            if (IsFrequencyOneTime)
            {
                IsFrequencyDaily = false;
                IsFrequencyWeekly = false;
                IsFrequencyMonthly = false;
                // One-time has no child model, so CurrentFrequencyModel is left unchanged here.
                Frequency = FrequencyType.OneTime;
            }
            OnPropertyChanged(nameof(IsFrequencyOneTime));
        }
    }
    public bool IsFrequencyDaily
    {
        get => isFrequencyDaily;
        set
        {
            isFrequencyDaily = value;
            if (IsFrequencyDaily)
            {
                IsFrequencyOneTime = false;
                IsFrequencyWeekly = false;
                IsFrequencyMonthly = false;
                Frequency = FrequencyType.Daily;
                // Shows the daily options; the same child instance keeps its values when the user
                // switches away and back.
                CurrentFrequencyModel = ScheduleDailyModel;
            }
            OnPropertyChanged(nameof(IsFrequencyDaily));
        }
    }
    public bool IsFrequencyWeekly
    {
        get => isFrequencyWeekly;
        set
        {
            isFrequencyWeekly = value;
            if (IsFrequencyWeekly)
            {
                IsFrequencyOneTime = false;
                IsFrequencyDaily = false;
                IsFrequencyMonthly = false;
                Frequency = FrequencyType.Weekly;
                CurrentFrequencyModel = ScheduleWeeklyModel;
            }
            OnPropertyChanged(nameof(IsFrequencyWeekly));
        }
    }

    public bool IsFrequencyMonthly
    {
        get => isFrequencyMonthly;
        set
        {
            isFrequencyMonthly = value;
            if (IsFrequencyMonthly)
            {
                IsFrequencyOneTime = false;
                IsFrequencyDaily = false;
                IsFrequencyWeekly = false;
                Frequency = FrequencyType.Monthly;
                CurrentFrequencyModel = ScheduleMonthlyModel;
            }
            OnPropertyChanged(nameof(IsFrequencyMonthly));
        }
    }

    public FrequencyType Frequency
    {
        get => frequency;
        set
        {
            if (value == frequency)
            {
                return;
            }
            frequency = value;
            OnPropertyChanged(nameof(Frequency));
            // Each IsFrequency setter stores its flag before setting Frequency, so this re-raised
            // range start is read with the new flag already in place.
            OnPropertyChanged(nameof(SelectableTimeRangeStart));
        }
    }

    public bool IsSavingEnabled => !string.IsNullOrWhiteSpace(JobName) && StartDate.HasValue && StartTime.HasValue;

    /// <summary>
    /// Child models must be registered first, since the frequency setters assign them. StartTime is
    /// the next minute with seconds dropped: at 10:15:40 it is 10:16:00; TimeSpan normalizes minute
    /// 60, so 10:59 gives 11:00.
    /// </summary>
    public CommonSchedulingOptionsViewModel()
    {
        ScheduleDailyModel = RegisterChildViewModel<ScheduleDailyModel>();
        ScheduleWeeklyModel = RegisterChildViewModel<ScheduleWeeklyModel>();
        ScheduleMonthlyModel = RegisterChildViewModel<ScheduleMonthlyModel>();

        var now = DateTime.Now;
        Frequency = FrequencyType.OneTime;
        MinSelectableDateTime = now.Date;

        StartDate = now.Date;
        StartTime = now.Date + new TimeSpan(now.TimeOfDay.Hours, now.TimeOfDay.Minutes + 1, 0);
        StopDateTime = DateTime.MaxValue;

        // Set last; Frequency is already OneTime, so its setter returns early, and the other flags
        // are cleared.
        IsFrequencyOneTime = true;
    }

    /// <summary>
    /// Creates a new T, fills the fields every job kind shares, then adds the frequency trigger.
    /// The running process's executable path is stored as the program the job runs; if it cannot be
    /// read, a ScheduleException with a resource message is thrown. Reading StartDateTime needs
    /// both start date and time set.
    /// </summary>
    public T BuildSchedulerJobModelWithGenericInfo<T>(
        ProjectApiContext projectApiContext,
        Models.UserApiModel currentUser,
        string currentJalsaBexEnvironmentId) where T : IfcSchedulerJobBase, new()
    {
        var schedulerJobModel = new T();
        IfcSchedulerJobBase ifcSchedulerJobBase = schedulerJobModel;
        var path = Process.GetCurrentProcess().MainModule?.FileName;
        if (path == null)
        {
            throw new ScheduleException(Properties.Resources.ScheduleWindow_ErrorMessage_Unexpected_WriteIfcConfiguration);
        }
        ifcSchedulerJobBase.ActionApplicationAbsoluteExePath = path;
        schedulerJobModel.HubKey = projectApiContext.HubKey;
        schedulerJobModel.ProjectId = projectApiContext.ProjectId;
        schedulerJobModel.Status = StatusType.Registered;
        schedulerJobModel.JalsaBexEnvironmentId = currentJalsaBexEnvironmentId;
        schedulerJobModel.User.Email = currentUser.Email;
        schedulerJobModel.User.UserName = currentUser.Username;
        schedulerJobModel.Name = JobName;
        schedulerJobModel.BeginTime = StartDateTime;
        schedulerJobModel.EndTime = StopDateTime;
        schedulerJobModel.Frequency = Frequency;
        AssignSpecificFrequencyTrigger(schedulerJobModel);
        return schedulerJobModel;
    }
    
    /// <summary>
    /// OneTime, or any other value, matches no case, so the job keeps whatever triggers its
    /// constructor created.
    /// </summary>
    private void AssignSpecificFrequencyTrigger<T>(T job) where T : IfcSchedulerJobBase, new()
    {
        switch (Frequency)
        {
            case FrequencyType.Daily:
                AssignDailyTrigger(job);
                break;

            case FrequencyType.Weekly:
                AssignWeeklyTrigger(job);
                break;

            case FrequencyType.Monthly:
                AssignMonthlyTrigger(job);
                break;
        }
    }

    private void AssignDailyTrigger<T>(T job) where T : IfcSchedulerJobBase, new()
    {
        // Keeps an existing trigger object and only creates one when none is present.
        job.ScheduleDailyTrigger ??= new ScheduleDailyTrigger();
        job.ScheduleDailyTrigger.DaysInterval = ScheduleDailyModel.DailyRecurEveryDays;
    }

    private void AssignWeeklyTrigger<T>(T job) where T : IfcSchedulerJobBase, new()
    {
        // Validation runs before the trigger is touched, so if it throws, the job's weekly trigger
        // is left as it was.
        ScheduleWeeklyModel.ValidateModel();

        job.ScheduleWeeklyTrigger ??= new ScheduleWeeklyTrigger();
        job.ScheduleWeeklyTrigger.WeeksInterval = ScheduleWeeklyModel.WeeklyRecurEveryWeeks;
        job.ScheduleWeeklyTrigger.DaysOfTheWeek = ScheduleWeeklyModel.GetTaskDaysOfTheWeek();
    }

    private void AssignMonthlyTrigger<T>(T job) where T : IfcSchedulerJobBase, new()
    {
        ScheduleMonthlyModel.ValidateModel();

        job.ScheduleMonthlyTrigger ??= new ScheduleMonthlyTrigger();
        job.ScheduleMonthlyTrigger.IsAMonthlyDayOfWeekSchedule = ScheduleMonthlyModel.IsMonthlyOnChecked;

        // If any selected month entry is the all-months option, only AllMonths is appended to the
        // existing list; otherwise the list is replaced with the selected months.
        if (ScheduleMonthlyModel.SelectedMonthsInYear.Any(x => x.IsAllSelected))
        {
            job.ScheduleMonthlyTrigger.MonthsOfYear.Add(Microsoft.Win32.TaskScheduler.MonthsOfTheYear.AllMonths);
        }
        else
        {
            job.ScheduleMonthlyTrigger.MonthsOfYear = ScheduleMonthlyModel.SelectedMonthsInYear.Select(x => x.MonthsOfTheYear).ToList();
        }

        // Day-of-month numbers and the week-based pattern are mutually exclusive here; if neither
        // option is checked, no days are assigned.
        if (ScheduleMonthlyModel.IsMonthlyDaysChecked)
        {
            job.ScheduleMonthlyTrigger.DaysOfMonth = ScheduleMonthlyModel.SelectedDaysInMonth.Select(x => x.Number).ToList();
        }
        else if (ScheduleMonthlyModel.IsMonthlyOnChecked)
        {
            // RunOnLastWeekOfMonth is true when LastWeek is among the selected weeks; the full
            // week list is stored as well.
            job.ScheduleMonthlyTrigger.RunOnLastWeekOfMonth = ScheduleMonthlyModel.SelectedWhichWeekOfTheMonth.Any(x => x.WhichWeek == Microsoft.Win32.TaskScheduler.WhichWeek.LastWeek);
            job.ScheduleMonthlyTrigger.WhichWeekOfTheMonth = ScheduleMonthlyModel.SelectedWhichWeekOfTheMonth.Select(x => x.WhichWeek).ToList();

            // As with months, an all-days entry adds only AllDays; otherwise the selected weekdays
            // replace the list.
            if (ScheduleMonthlyModel.SelectedDaysInWeeks.Any(p => p.IsAllSelected))
            {
                job.ScheduleMonthlyTrigger.DaysOfWeek.Add(Microsoft.Win32.TaskScheduler.DaysOfTheWeek.AllDays);
            }
            else
            {
                job.ScheduleMonthlyTrigger.DaysOfWeek = ScheduleMonthlyModel.SelectedDaysInWeeks.Select(x => x.DaysOfTheWeek).ToList();
            }
        }
    }
}
