/*
 * Code-behind for an issue list that opens hyperlinks in the system's default handler and scrolls
 * back to the top each time the filter control becomes visible.
 */
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Navigation;

namespace PriraTix.JalsaBex.Addins.Common.Views;

/// <summary>
/// Interaction logic of IssuesList.xaml
/// </summary>
public partial class IssuesList
{
    public IssuesList()
    {
        InitializeComponent();
    }

    private void Hyperlink_OnRequestNavigate(object sender, RequestNavigateEventArgs e)
    {
        // Process.Start opens a URL in the default browser only when UseShellExecute is true.
        // Marking the event handled stops WPF from navigating on its own.
        Process.Start(new ProcessStartInfo
        {
            FileName = e.Uri.AbsoluteUri,
            UseShellExecute = true,
        });
        e.Handled = true;
    }

    private void FilterControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        // Only the change to visible scrolls, so a newly shown filter starts at the top.
        if ((bool)e.NewValue == true)
        {
            ScrollViewerFilterAndIssuesList.ScrollToHome();
        }
    }
}
