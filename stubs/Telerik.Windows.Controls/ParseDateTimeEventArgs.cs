// Stand-in for Telerik UI for WPF (commercial, not served): the arguments of RadDateTimePicker.ParseDateTimeValue.
using System;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Reports how a picker parsed the text the user typed. A handler may replace <see cref="Result"/> and
    /// <see cref="IsParsingSuccessful"/>; the picker then takes <see cref="Result"/> when parsing is successful
    /// and otherwise keeps <see cref="PreviousValue"/>.
    /// </summary>
    public class ParseDateTimeEventArgs : EventArgs
    {
        public ParseDateTimeEventArgs(string textToParse, DateTime? previousValue, DateTime? result, bool isParsingSuccessful)
        {
            TextToParse = textToParse;
            PreviousValue = previousValue;
            Result = result;
            IsParsingSuccessful = isParsingSuccessful;
        }

        public string TextToParse { get; }

        public DateTime? PreviousValue { get; }

        public DateTime? Result { get; set; }

        public bool IsParsingSuccessful { get; set; }
    }
}
