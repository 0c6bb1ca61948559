// Stand-in for Telerik UI for WPF (commercial, not served): RadDateTimePicker's look and its drop-down calendar and time list.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;

namespace Telerik.Windows.Controls
{
    public partial class RadDateTimePicker
    {
        /// <summary>
        /// Fixed at thirty minutes in this stub, whereas Telerik's picker exposes the time step as
        /// a settable TimeInterval property.
        /// </summary>
        private static readonly TimeSpan TimeInterval = TimeSpan.FromMinutes(30);

        private ToggleButton dropDownButton;
        private Popup popup;
        private Calendar calendar;
        private ListBox timeList;
        private bool syncingDropDown;

        static RadDateTimePicker()
        {
            FocusableProperty.OverrideMetadata(typeof(RadDateTimePicker), new FrameworkPropertyMetadata(false));
            // The look comes from a template built in code and made the default through metadata,
            // whereas Telerik's picker takes its template from the style of the chosen theme.
            TemplateProperty.OverrideMetadata(typeof(RadDateTimePicker), new FrameworkPropertyMetadata(CreateTemplate()));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (popup != null)
            {
                popup.Opened -= Popup_OpenedOrClosed;
                popup.Closed -= Popup_OpenedOrClosed;
            }

            dropDownButton = GetTemplateChild("PART_DropDownButton") as ToggleButton;
            popup = GetTemplateChild("PART_Popup") as Popup;
            if (popup != null)
            {
                popup.Opened += Popup_OpenedOrClosed;
                popup.Closed += Popup_OpenedOrClosed;
                popup.Child = CreateDropDownContent();
            }

            AttachTextBox(GetTemplateChild("PART_TextBox") as TextBox);
            SyncDropDown();
        }

        /// <summary>An input box with a drop-down button beside it and the drop-down under both.</summary>
        private static ControlTemplate CreateTemplate()
        {
            var openBinding = new Binding(nameof(IsDropDownOpen))
            {
                RelativeSource = RelativeSource.TemplatedParent,
                Mode = BindingMode.TwoWay
            };

            var button = new FrameworkElementFactory(typeof(ToggleButton), "PART_DropDownButton");
            button.SetValue(DockPanel.DockProperty, Dock.Right);
            button.SetValue(ContentControl.ContentProperty, "\u25BE");
            button.SetValue(MinWidthProperty, 18.0);
            button.SetValue(FocusableProperty, false);
            button.SetBinding(ToggleButton.IsCheckedProperty, openBinding);

            var popup = new FrameworkElementFactory(typeof(Popup), "PART_Popup");
            popup.SetValue(Popup.StaysOpenProperty, false);
            popup.SetValue(Popup.PlacementProperty, PlacementMode.Bottom);
            popup.SetBinding(Popup.IsOpenProperty, openBinding);

            var textBox = new FrameworkElementFactory(typeof(TextBox), "PART_TextBox");
            textBox.SetValue(VerticalContentAlignmentProperty, VerticalAlignment.Center);

            var panel = new FrameworkElementFactory(typeof(DockPanel));
            panel.AppendChild(button);
            panel.AppendChild(popup);
            panel.AppendChild(textBox);
            var template = new ControlTemplate(typeof(RadDateTimePicker)) { VisualTree = panel };
            template.Seal();
            return template;
        }

        /// <summary>
        /// Builds a WPF Calendar and a ListBox of times in code, anew each time the template is
        /// applied. Telerik's picker shows its own calendar and clock controls, styled by its
        /// theme.
        /// </summary>
        private FrameworkElement CreateDropDownContent()
        {
            var panel = new StackPanel { Orientation = Orientation.Horizontal };
            calendar = null;
            timeList = null;
            if (PicksDate)
            {
                calendar = new Calendar();
                calendar.SelectedDatesChanged += Calendar_SelectedDatesChanged;
                calendar.PreviewMouseUp += Calendar_PreviewMouseUp;
                panel.Children.Add(calendar);
            }

            if (PicksTime)
            {
                timeList = new ListBox { MaxHeight = 200, MinWidth = 80 };
                timeList.SelectionChanged += TimeList_SelectionChanged;
                panel.Children.Add(timeList);
                FillTimeList();
            }

            return new Border
            {
                Background = SystemColors.WindowBrush,
                BorderBrush = SystemColors.ActiveBorderBrush,
                BorderThickness = new Thickness(1),
                Child = panel
            };
        }

        /// <summary>Offers every <see cref="TimeInterval"/> from <see cref="StartTime"/> to <see cref="EndTime"/>.</summary>
        private void FillTimeList()
        {
            if (timeList == null)
            {
                return;
            }

            syncingDropDown = true;
            timeList.Items.Clear();
            for (var time = StartTime; time <= EndTime && time < TimeSpan.FromDays(1); time += TimeInterval)
            {
                timeList.Items.Add(new ListBoxItem { Content = DateTime.Today.Add(time).ToString("t", Culture), Tag = time });
            }

            syncingDropDown = false;
        }

        /// <summary>Shows the selectable range and <see cref="SelectedValue"/> in the drop-down.</summary>
        private void SyncDropDown()
        {
            syncingDropDown = true;
            try
            {
                var value = SelectedValue;
                if (calendar != null)
                {
                    calendar.SelectedDate = null;
                    calendar.DisplayDateStart = SelectableDateStart?.Date;
                    calendar.DisplayDateEnd = SelectableDateEnd?.Date;
                    if (value != null && IsSelectable(value))
                    {
                        calendar.SelectedDate = value.Value.Date;
                        calendar.DisplayDate = value.Value.Date;
                    }
                }

                if (timeList != null)
                {
                    timeList.SelectedItem = null;
                    foreach (ListBoxItem item in timeList.Items)
                    {
                        if (value != null && Equals(item.Tag, value.Value.TimeOfDay))
                        {
                            timeList.SelectedItem = item;
                            timeList.ScrollIntoView(item);
                        }
                    }
                }
            }
            finally
            {
                syncingDropDown = false;
            }
        }

        private void Calendar_SelectedDatesChanged(object sender, SelectionChangedEventArgs e)
        {
            e.Handled = true;
            if (syncingDropDown || calendar.SelectedDate == null)
            {
                return;
            }

            var time = PicksTime ? SelectedValue?.TimeOfDay ?? TimeSpan.Zero : TimeSpan.Zero;
            SetCurrentValue(SelectedValueProperty, calendar.SelectedDate.Value.Date + time);
            if (!PicksTime)
            {
                CloseDropDown();
            }
        }

        private void Calendar_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // The calendar keeps the mouse after a click on a day, which would swallow the next click elsewhere.
            if (Mouse.Captured is CalendarItem)
            {
                Mouse.Capture(null);
            }
        }

        private void TimeList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            e.Handled = true;
            if (syncingDropDown || !(timeList.SelectedItem is ListBoxItem item))
            {
                return;
            }

            var date = SelectedValue?.Date ?? DateTime.Today;
            SetCurrentValue(SelectedValueProperty, date + (TimeSpan)item.Tag);
            CloseDropDown();
        }

        private void CloseDropDown()
        {
            SetCurrentValue(IsDropDownOpenProperty, false);
            textBox?.Focus();
        }

        private void Popup_OpenedOrClosed(object sender, EventArgs e)
        {
            // While open, a click on the button only closes the popup (StaysOpen is false) instead of reopening it.
            if (dropDownButton != null)
            {
                dropDownButton.IsHitTestVisible = !popup.IsOpen;
            }

        }
    }
}
