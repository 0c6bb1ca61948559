using System.Windows.Controls;

namespace PriraTix.JalsaBex.Addins.Common.Views.Controls;

/// <summary>
/// The small badge beside the viewpoints viewer; it shows whatever content it is given.
/// </summary>
public class BadgeControl : ContentControl
{
}
