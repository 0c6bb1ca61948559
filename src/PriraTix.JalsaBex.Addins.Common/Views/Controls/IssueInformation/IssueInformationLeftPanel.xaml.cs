/*
 * Code-behind for the left side of the issue editor, bound to EditIssueViewModel. It passes
 * initial focus to its header and resizes the header and details to follow its own width.
 */
using System.Windows;
using PriraTix.JalsaBex.Addins.Common.ViewModels;

namespace PriraTix.JalsaBex.Addins.Common.Views.Controls.IssueInformation
{
    /// <summary>
    /// Interaction logic for IssueInformationLeftPanel.xaml
    /// </summary>
    public partial class IssueInformationLeftPanel : UserControlBase<EditIssueViewModel>, IFocusControl
    {
        public IssueInformationLeftPanel()
        {
            InitializeComponent();
        }
        
        public void SetInitialFocus()
        {
            this.IssueHeader.SetInitialFocus();
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.IssueHeader.Width = this.ActualWidth;
            // The details width subtracts their right margin so the margin still fits in the
            // panel: a panel 400 wide with a margin of 10 gives details 390 wide.
            this.IssueDetails.Width = this.ActualWidth - this.IssueDetails.Margin.Right;
        }
    }
}
