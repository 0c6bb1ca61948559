using System;
using System.Windows;
using System.Windows.Controls;
using PriraTix.JalsaBex.Addins.Common.ViewModels.Scheduling;
using Telerik.Windows.Controls;

namespace PriraTix.JalsaBex.Addins.Common.Views.Controls;

public partial class CommonSchedulingOptionsView : UserControl
{
    public CommonSchedulingOptionsView()
    {
        InitializeComponent();
        // Focus is set on Loaded, after the control is in the visual tree, because focusing during
        // construction has no effect.
        Loaded += CommonSchedulingOptionsView_Loaded;
    }

    private void CommonSchedulingOptionsView_Loaded(object sender, RoutedEventArgs e)
    {
        TextBoxTaskName.Focus();
    }

    private void StartDatePicker_OnLostFocus(object sender, RoutedEventArgs e)
    {
        // Make sure the selected start date time > now when during the lost focus.
        // This is needed because when user enter the date textbox and directly click the start button in this options view, we still get validated date on this scenario
        var startDatePicker = sender as RadDatePicker;
        if (startDatePicker?.DataContext is not CommonSchedulingOptionsViewModel schedulingOptionsViewModel)
        {
            return;
        }

        // Checks if got any typed date, because the selected date is empty it can be the typed date is invalid, it will reset the selected date to empty
        var selectedStartTimeIsValid = DateTime.TryParse(startDatePicker.CurrentDateTimeText, out var selectedDate);
        // Only text that parses and falls before SelectableDateStart is cleared; unparseable text
        // leaves the date as it is.
        if (selectedStartTimeIsValid &&
            selectedDate < startDatePicker.SelectableDateStart)
        {
            // Reset value because the selected date not in selectable date start range
            startDatePicker.SelectedValue = null;
            // The view model is cleared too, so it keeps no rejected date when the picker is
            // reset.
            schedulingOptionsViewModel.StartDate = null;
        }
    }

    private void StartTimePicker_OnLostFocus(object sender, RoutedEventArgs e)
    {
        // Make sure the selected start date time > now when during the lost focus.
        // This is needed because when user enter the time textbox and directly click the start button in this options view, we still get validated date on this scenario
        var startTimePicker = sender as RadTimePicker;
        if (startTimePicker?.DataContext is not CommonSchedulingOptionsViewModel schedulingOptionsViewModel)
        {
            return;
        }

        // Checks if got any typed time, because the selected time is empty it can be the typed time is invalid, it will reset the selected time to empty
        if (StartDatePicker.SelectedDate == null || FrequencyOneTime.IsChecked == false)
        {
            // The time is checked only for a one-time schedule with a start date; a null IsChecked
            // still gets checked.
            return;
        }

        var typedTimeIsValid = DateTime.TryParse(startTimePicker.CurrentDateTimeText, out var typedTime);

        // Time text that cannot be parsed also clears the time.
        if (!IsValidSelectedStartDate(typedTimeIsValid, StartDatePicker.SelectedDate.Value, typedTime))
        {
            // Reset value because of:
            //   - typed time invalid
            //   - selected date time not valid
            startTimePicker.SelectedValue = null;
            schedulingOptionsViewModel.StartTime = null;
        }
    }

    private static bool IsValidSelectedStartDate(bool selectedStartTimeIsValid, DateTime selectedDate, DateTime typedDate)
    {
        // The picker's date plus the typed time of day, e.g. a date with typed 14:30 gives that
        // day at 14:30.
        var selectedDateTime = selectedDate.Add(typedDate.TimeOfDay);
        // A start exactly equal to now counts as past.
        var dateTimeSelectedIsPast = selectedDateTime <= DateTime.Now;

        return selectedStartTimeIsValid && !dateTimeSelectedIsPast;
    }
}
