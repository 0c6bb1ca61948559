using System;
using PriraTix.JalsaBex.Addins.Common.Enums;
using PriraTix.JalsaBex.Addins.Common.Views;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks
{
    /// <summary>
    /// Interaction logic for ClashToIssueWindow.xaml
    /// </summary>
    public partial class ClashToIssueWindow
        : WindowBase<ClashToIssueViewModel>
    {
        #region Constructors

        private ClashToIssueViewModel viewModel;

        public ClashToIssueWindow(ClashToIssueViewModel clashToIssueViewModel)
        {
            InitializeComponent();

            // Kept in a field so the close handler can call CleanupState when the window closes.
            this.viewModel = clashToIssueViewModel;
            DataContext = clashToIssueViewModel;
        }

        /// <summary>
        /// Design time only constructor, this way Visual Studio Designer shows an actual view rather than just a viewmodel instance
        /// </summary>
        public ClashToIssueWindow()
        {
            InitializeComponent();
        }
        #endregion


        #region Event Handlers

        private void ClashToIssueWindow_OnClosed(object sender, EventArgs e)
        {
            // The design-time constructor never sets the view model, so closing that window skips
            // cleanup.
            if (viewModel != null)
            {
                viewModel.CleanupState();
            }
        }
        #endregion
    }
}
