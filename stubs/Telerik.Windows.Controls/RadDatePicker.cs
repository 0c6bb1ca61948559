// Stand-in for Telerik UI for WPF (commercial, not served): RadDatePicker, a RadDateTimePicker for the date alone.
namespace Telerik.Windows.Controls
{
    /// <summary>A picker for a date: the text and the drop-down show the date, the time of day stays midnight.</summary>
    public class RadDatePicker : RadDateTimePicker
    {
        protected override bool PicksTime => false;
    }
}
