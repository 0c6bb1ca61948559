/*
 * Window for the sheets setup view model. It keeps sheet association statuses in sync with the
 * selected file sets, and it opens hyperlinks in the system's default handler.
 */
using System.Diagnostics;
using System.Windows.Navigation;
using PriraTix.JalsaBex.Addins.Autodesk.Revit.ViewModels;
using PriraTix.JalsaBex.Addins.Common.Views;
using PriraTix.ComponentModel.Annotations.Extensions;
using JalsaBex.Common.Guards;
using JalsaBex.Common.Reflection;
using Point = System.Windows.Point;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.Views;

/// <summary>
/// Interaction logic for PublishSheetsSetupWindow.xaml
/// </summary>
public partial class PublishSheetsSetupWindow 
    : TypedWindowBase<SheetsSetupViewModel>
{
    public PublishSheetsSetupWindow(SheetsSetupViewModel viewModel) : base(viewModel)
    {
        InitializeComponent();

        // Any change to the selected file sets, whether an add, remove or reset, triggers a
        // recompute of every sheet's association status.
        viewModel.SelectedFileSets.CollectionChanged += (sender, args) =>
            viewModel.RefreshAllSheetsToFileSetAssociationStatuses();
    }

    void Hyperlink_OnRequestNavigate(object sender, RequestNavigateEventArgs e)
    {
        // The link's original URI string goes to the shell, which opens it with its registered
        // handler.
        var psi = new ProcessStartInfo()
        {
            FileName = e.Uri.OriginalString, 
            UseShellExecute = true,
        };
        Process.Start(psi);
    }
}
