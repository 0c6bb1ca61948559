// Stand-in for Telerik UI for WPF (commercial, not served): TextSearchMode, how typed text is matched against item text.
namespace Telerik.Windows.Controls
{
    /// <summary>How typed text is matched against the text of an item.</summary>
    public enum TextSearchMode
    {
        /// <summary>The item text starts with the typed text.</summary>
        StartsWith,

        /// <summary>The item text contains the typed text anywhere.</summary>
        Contains
    }
}
