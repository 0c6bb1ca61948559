/*
 * Code-behind for the schedule window: the view model arrives through the constructor and goes to
 * TypedWindowBase before InitializeComponent loads the XAML.
 */
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.ViewModels;
using PriraTix.JalsaBex.Addins.Common.Views;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Views
{
    /// <summary>
    ///     Interaction logic for NavisworksScheduleWindow.xaml
    /// </summary>
    public partial class NavisworksScheduleWindow :
        TypedWindowBase<NavisworksScheduleViewModel>
    {
        public NavisworksScheduleWindow(NavisworksScheduleViewModel viewModel) : base(viewModel)
        {
            InitializeComponent();
        }
    }
}
