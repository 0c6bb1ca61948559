// Stand-in for Telerik UI for WPF (commercial, not served): RadDateTimePicker, its value, range and events.
using System;
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Lets the user type a date and time, or pick it from a drop-down calendar and time list. Typed text is parsed
    /// when the user presses Enter or leaves the box; <see cref="ParseDateTimeValue"/> lets the caller correct the
    /// result before it becomes <see cref="SelectedValue"/>.
    /// </summary>
    public partial class RadDateTimePicker : Control
    {
        public static readonly DependencyProperty SelectedValueProperty = DependencyProperty.Register(
            nameof(SelectedValue), typeof(DateTime?), typeof(RadDateTimePicker),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedValueChanged));

        public static readonly DependencyProperty SelectableDateStartProperty = DependencyProperty.Register(
            nameof(SelectableDateStart), typeof(DateTime?), typeof(RadDateTimePicker),
            new PropertyMetadata(null, OnDropDownSettingChanged));

        public static readonly DependencyProperty SelectableDateEndProperty = DependencyProperty.Register(
            nameof(SelectableDateEnd), typeof(DateTime?), typeof(RadDateTimePicker),
            new PropertyMetadata(null, OnDropDownSettingChanged));

        public static readonly DependencyProperty StartTimeProperty = DependencyProperty.Register(
            nameof(StartTime), typeof(TimeSpan), typeof(RadDateTimePicker),
            new PropertyMetadata(TimeSpan.Zero, OnDropDownSettingChanged));

        public static readonly DependencyProperty EndTimeProperty = DependencyProperty.Register(
            nameof(EndTime), typeof(TimeSpan), typeof(RadDateTimePicker),
            new PropertyMetadata(new TimeSpan(23, 30, 0), OnDropDownSettingChanged));

        public static readonly DependencyProperty IsDropDownOpenProperty = DependencyProperty.Register(
            nameof(IsDropDownOpen), typeof(bool), typeof(RadDateTimePicker),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnDropDownSettingChanged));

        private static readonly DependencyPropertyKey CurrentDateTimeTextPropertyKey = DependencyProperty.RegisterReadOnly(
            nameof(CurrentDateTimeText), typeof(string), typeof(RadDateTimePicker), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty CurrentDateTimeTextProperty = CurrentDateTimeTextPropertyKey.DependencyProperty;

        public static readonly RoutedEvent SelectionChangedEvent = EventManager.RegisterRoutedEvent(
            nameof(SelectionChanged), RoutingStrategy.Bubble, typeof(SelectionChangedEventHandler), typeof(RadDateTimePicker));

        /// <summary>Raised after typed text is parsed and before the result is taken.</summary>
        public event EventHandler<ParseDateTimeEventArgs> ParseDateTimeValue;

        /// <summary>Raised when <see cref="SelectedValue"/> changes.</summary>
        public event SelectionChangedEventHandler SelectionChanged
        {
            add => AddHandler(SelectionChangedEvent, value);
            remove => RemoveHandler(SelectionChangedEvent, value);
        }

        public DateTime? SelectedValue
        {
            get => (DateTime?)GetValue(SelectedValueProperty);
            set => SetValue(SelectedValueProperty, value);
        }

        /// <summary>The date part of <see cref="SelectedValue"/>; setting it keeps the time of day.</summary>
        public DateTime? SelectedDate
        {
            get => SelectedValue?.Date;
            set => SelectedValue = value?.Date + (SelectedValue?.TimeOfDay ?? TimeSpan.Zero);
        }

        /// <summary>The first date the user may select, or null for no limit.</summary>
        public DateTime? SelectableDateStart
        {
            get => (DateTime?)GetValue(SelectableDateStartProperty);
            set => SetValue(SelectableDateStartProperty, value);
        }

        /// <summary>The last date the user may select, or null for no limit.</summary>
        public DateTime? SelectableDateEnd
        {
            get => (DateTime?)GetValue(SelectableDateEndProperty);
            set => SetValue(SelectableDateEndProperty, value);
        }

        /// <summary>The first time the drop-down time list offers.</summary>
        public TimeSpan StartTime
        {
            get => (TimeSpan)GetValue(StartTimeProperty);
            set => SetValue(StartTimeProperty, value);
        }

        /// <summary>The last time the drop-down time list offers.</summary>
        public TimeSpan EndTime
        {
            get => (TimeSpan)GetValue(EndTimeProperty);
            set => SetValue(EndTimeProperty, value);
        }

        public bool IsDropDownOpen
        {
            get => (bool)GetValue(IsDropDownOpenProperty);
            set => SetValue(IsDropDownOpenProperty, value);
        }

        /// <summary>The text currently in the input box, parsed or not.</summary>
        public string CurrentDateTimeText => (string)GetValue(CurrentDateTimeTextProperty);

        /// <summary>Whether the picker edits the date part.</summary>
        protected virtual bool PicksDate => true;

        /// <summary>Whether the picker edits the time of day.</summary>
        protected virtual bool PicksTime => true;

        protected virtual void OnParseDateTimeValue(ParseDateTimeEventArgs e)
        {
            ParseDateTimeValue?.Invoke(this, e);
        }

        private bool IsSelectable(DateTime? value)
        {
            if (value == null || !PicksDate)
            {
                return true;
            }

            var date = value.Value.Date;
            return (SelectableDateStart == null || date >= SelectableDateStart.Value.Date)
                && (SelectableDateEnd == null || date <= SelectableDateEnd.Value.Date);
        }

        private static void OnSelectedValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var picker = (RadDateTimePicker)d;
            picker.ShowValue();
            picker.SyncDropDown();
            var removed = e.OldValue == null ? Array.Empty<object>() : new[] { e.OldValue };
            var added = e.NewValue == null ? Array.Empty<object>() : new[] { e.NewValue };
            picker.RaiseEvent(new SelectionChangedEventArgs(SelectionChangedEvent, removed, added));
        }

        private static void OnDropDownSettingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var picker = (RadDateTimePicker)d;
            if (e.Property == StartTimeProperty || e.Property == EndTimeProperty)
            {
                picker.FillTimeList();
            }

            picker.SyncDropDown();
        }
    }
}
