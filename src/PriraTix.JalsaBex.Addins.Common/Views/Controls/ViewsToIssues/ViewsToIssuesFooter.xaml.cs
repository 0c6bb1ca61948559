/*
 * Code-behind for the views-to-issues footer, typed to ViewsToIssuesViewModel through
 * UserControlBase; the constructor only loads its XAML.
 */
using PriraTix.JalsaBex.Addins.Common.ViewModels;

namespace PriraTix.JalsaBex.Addins.Common.Views.Controls.ViewsToIssues
{
    /// <summary>
    /// Interaction logic for ViewsToIssuesFooter.xaml
    /// </summary>
    public partial class ViewsToIssuesFooter : UserControlBase<ViewsToIssuesViewModel>
    {
        public ViewsToIssuesFooter()
        {
            InitializeComponent();
        }
    }
}
