/*
 * Code-behind for the issue editor's footer, typed to EditIssueViewModel through UserControlBase;
 * the constructor only loads the footer's XAML.
 */
using PriraTix.JalsaBex.Addins.Common.ViewModels;

namespace PriraTix.JalsaBex.Addins.Common.Views.Controls.IssueInformation
{
    /// <summary>
    /// Interaction logic for IssueInformationFooter.xaml
    /// </summary>
    public partial class IssueInformationFooter : UserControlBase<EditIssueViewModel>
    {
        public IssueInformationFooter()
        {
            InitializeComponent();
        }
    }
}
