/*
 * Code-behind for the publish window, a TypedWindowBase typed to NavisworksPublishViewModel.
 */
using System.Windows;

using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.ViewModels;
using PriraTix.JalsaBex.Addins.Common;
using PriraTix.JalsaBex.Addins.Common.Views;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Overlays;
using System.Windows.Controls;
using PriraTix.JalsaBex.Addins.Common.Models.Publishing;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Views
{
    /// <summary>
    ///     Interaction logic for PublishWindow.xaml
    /// </summary>
    public partial class PublishWindow : TypedWindowBase<NavisworksPublishViewModel>
    {
        /// <summary>
        /// Passes no view model and does not call InitializeComponent, so a window built this way
        /// never loads its XAML content.
        /// </summary>
        public PublishWindow()
        {
        }

        /// <summary>
        /// Hands the view model to the base first, then loads the XAML.
        /// </summary>
        public PublishWindow(NavisworksPublishViewModel viewModel) : base(viewModel)
        {
            InitializeComponent();
        }
    }
}
