/*
 * Code-behind for the IFC publish settings window: the view model goes to TypedWindowBase before
 * InitializeComponent loads the XAML.
 */
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.ViewModels;
using PriraTix.JalsaBex.Addins.Common.Views;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Views
{
    /// <summary>
    ///     Interaction logic for PublishIfcSettingsWindow.xaml
    /// </summary>
    public partial class PublishIfcSettingsWindow :
        TypedWindowBase<NavisworksPublishIfcSettingsViewModel>
    {
        public PublishIfcSettingsWindow(NavisworksPublishIfcSettingsViewModel viewModel) : base(viewModel)
        {
            InitializeComponent();
        }
    }
}
