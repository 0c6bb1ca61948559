/*
 * Code-behind for the views-to-issues options, typed to ViewsToIssuesViewModel through
 * UserControlBase; the constructor only loads its XAML.
 */
using PriraTix.JalsaBex.Addins.Common.ViewModels;

namespace PriraTix.JalsaBex.Addins.Common.Views.Controls.ViewsToIssues
{
    /// <summary>
    /// Interaction logic for ViewsToIssuesOptions.xaml
    /// </summary>
    public partial class ViewsToIssuesOptions : UserControlBase<ViewsToIssuesViewModel>
    {
        public ViewsToIssuesOptions()
        {
            InitializeComponent();
        }
    }
}
