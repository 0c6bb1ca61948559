/*
 * Window for the unlinked-issue scan; the view model goes to the typed base window before the XAML
 * layout is loaded.
 */
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.ViewModels;
using PriraTix.JalsaBex.Addins.Common.Views;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Views
{
    public partial class ScanUnlinkedIssueWindow : TypedWindowBase<ScanUnlinkedIssueViewModel>
    {
        public ScanUnlinkedIssueWindow(ScanUnlinkedIssueViewModel viewModel) : base(viewModel)
        {
            InitializeComponent();
        }
    }
}
