// Stand-in for Telerik UI for WPF (commercial, not served): RadTimePicker, a RadDateTimePicker for the time of day alone.
namespace Telerik.Windows.Controls
{
    /// <summary>A picker for a time of day: the text and the drop-down show the time, the date stays as it was (today at first).</summary>
    public class RadTimePicker : RadDateTimePicker
    {
        protected override bool PicksDate => false;
    }
}
