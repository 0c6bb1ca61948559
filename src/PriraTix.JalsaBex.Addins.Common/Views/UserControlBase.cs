using System.Windows.Controls;
using PriraTix.JalsaBex.Addins.Common.ViewModels;

namespace PriraTix.JalsaBex.Addins.Common.Views;

/// <summary>
/// A user control whose data context is a view model of the given type.
/// </summary>
public class UserControlBase<TViewModel> : UserControl where TViewModel : ViewModel
{
    /// <summary>
    /// Null when the data context is missing or is of another type.
    /// </summary>
    public TViewModel ViewModel => DataContext as TViewModel;
}
