// Stand-in for Telerik UI for WPF (commercial, not served): RadDateTimePicker's text input, formatting and parsing.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Telerik.Windows.Controls
{
    public partial class RadDateTimePicker
    {
        private TextBox textBox;

        private static CultureInfo Culture => CultureInfo.CurrentCulture;

        private void AttachTextBox(TextBox newTextBox)
        {
            if (textBox != null)
            {
                textBox.TextChanged -= TextBox_TextChanged;
                textBox.PreviewKeyDown -= TextBox_PreviewKeyDown;
                textBox.LostKeyboardFocus -= TextBox_LostKeyboardFocus;
            }

            textBox = newTextBox;
            if (textBox == null)
            {
                return;
            }

            textBox.TextChanged += TextBox_TextChanged;
            textBox.PreviewKeyDown += TextBox_PreviewKeyDown;
            textBox.LostKeyboardFocus += TextBox_LostKeyboardFocus;
            ShowValue();
        }

        /// <summary>Puts the formatted <see cref="SelectedValue"/> in the input box.</summary>
        private void ShowValue()
        {
            var text = Format(SelectedValue);
            if (textBox != null)
            {
                textBox.Text = text;
            }
            else
            {
                SetValue(CurrentDateTimeTextPropertyKey, text);
            }
        }

        private string Format(DateTime? value)
        {
            if (value == null)
            {
                return string.Empty;
            }

            var format = PicksDate && PicksTime ? "g" : PicksDate ? "d" : "t";
            return value.Value.ToString(format, Culture);
        }

        /// <summary>Parses the typed text, lets <see cref="ParseDateTimeValue"/> handlers correct it, and takes the result.</summary>
        private void CommitText()
        {
            var text = textBox?.Text ?? string.Empty;
            if (text == Format(SelectedValue))
            {
                return;
            }

            var previous = SelectedValue;
            var parsed = TryParse(text, previous, out var result);
            var args = new ParseDateTimeEventArgs(text, previous, result, parsed);
            OnParseDateTimeValue(args);
            if (args.IsParsingSuccessful && IsSelectable(args.Result))
            {
                SetCurrentValue(SelectedValueProperty, args.Result);
            }

            ShowValue();
        }

        private bool TryParse(string text, DateTime? previous, out DateTime? result)
        {
            result = null;
            if (string.IsNullOrWhiteSpace(text))
            {
                return true;
            }

            const DateTimeStyles styles = DateTimeStyles.AllowWhiteSpaces | DateTimeStyles.NoCurrentDateDefault;
            if (!DateTime.TryParse(text, Culture, styles, out var parsed))
            {
                return false;
            }

            // Without a date in the text the year is 1: a time alone, which keeps the previous date (or today).
            var hasDate = parsed.Year > 1;
            if (!PicksTime)
            {
                result = hasDate ? parsed.Date : (DateTime?)null;
                return hasDate;
            }

            result = hasDate && PicksDate ? parsed : (previous?.Date ?? DateTime.Today) + parsed.TimeOfDay;
            return true;
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            SetValue(CurrentDateTimeTextPropertyKey, textBox.Text);
        }

        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var key = e.Key == Key.System ? e.SystemKey : e.Key;
            if (key == Key.Enter)
            {
                CommitText();
            }
            else if (key == Key.F4 || (key == Key.Down && Keyboard.Modifiers == ModifierKeys.Alt))
            {
                SetCurrentValue(IsDropDownOpenProperty, !IsDropDownOpen);
                e.Handled = true;
            }
            else if (key == Key.Escape && IsDropDownOpen)
            {
                SetCurrentValue(IsDropDownOpenProperty, false);
                e.Handled = true;
            }
        }

        private void TextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            CommitText();
        }
    }
}
