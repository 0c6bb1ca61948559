/*
 * Window bound to `PublishIfcSettingsViewModel`, which is passed to `TypedWindowBase` before the
 * XAML loads.
 */
using PriraTix.JalsaBex.Addins.Autodesk.Revit.ViewModels;
using PriraTix.JalsaBex.Addins.Common.Views;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.Views;

/// <summary>
/// Interaction logic for PublishIfcSettingsWindow.xaml
/// </summary>
public partial class PublishIfcSettingsWindow : TypedWindowBase<PublishIfcSettingsViewModel>
{
    public PublishIfcSettingsWindow(PublishIfcSettingsViewModel viewModel) : base(viewModel)
    {
        InitializeComponent();
    }
}
