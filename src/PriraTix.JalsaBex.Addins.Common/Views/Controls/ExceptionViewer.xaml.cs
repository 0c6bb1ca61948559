using System.Windows;

namespace PriraTix.JalsaBex.Addins.Common.Views.Controls;

/// <summary>
/// Shows an error message and the details of the exception behind it (type, message, stack trace, inner exceptions).
/// </summary>
public partial class ExceptionViewer : Window
{
    public ExceptionViewer(string message, Exception exception)
    {
        InitializeComponent();
        MessageText.Text = message;
        // A null exception leaves the details empty. Otherwise ToString gives the type, message,
        // stack trace and inner exceptions.
        DetailsText.Text = exception?.ToString() ?? string.Empty;
    }

    private void CloseButton_OnClick(object sender, RoutedEventArgs e)
    {
        Close();
    }
}
