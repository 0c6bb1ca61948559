/*
 * Code-behind for an error panel. It exposes a command that passes the view model's stored
 * exception, with the generic unexpected-error message, to the view model for display.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PriraTix.JalsaBex.Addins.Common.Properties;
using PriraTix.JalsaBex.Addins.Common.ViewModels;

namespace PriraTix.JalsaBex.Addins.Common.Views.Controls;

public partial class ErrorPanel
{
    private ErrorPanelViewModel ViewModel => DataContext as ErrorPanelViewModel;

    public ICommand ShowErrorDetailsCommand { get; }

    public ErrorPanel()
    {
        InitializeComponent();
        ShowErrorDetailsCommand = new RelayCommand(ShowErrorDetails);
    }

    /// <summary>
    /// Assumes DataContext is an ErrorPanelViewModel.
    /// </summary>
    private void ShowErrorDetails()
    {
        ViewModel.DisplayUnhandledException(Properties.Resources.Error_Unexpected, ViewModel.Exception);
    }
}
