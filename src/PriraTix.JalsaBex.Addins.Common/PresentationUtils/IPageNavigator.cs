/*
 * Navigates to a WPF Page, either with a view model of type TViewModel that the caller does not
 * supply, or with a given instance.
 */
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using System.Windows.Controls;

namespace PriraTix.JalsaBex.Addins.Common.PresentationUtils;

public interface IPageNavigator
{
    void NavigateToPage<TPage, TViewModel>() where TPage : Page where TViewModel : ViewModel;

    void NavigateToPage<TPage>(ViewModel viewModel) where TPage : Page;
}
