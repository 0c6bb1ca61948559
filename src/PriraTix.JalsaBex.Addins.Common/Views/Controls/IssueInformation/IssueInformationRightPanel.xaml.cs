/*
 * Code-behind for the right side of the issue editor. It passes initial focus to its comments
 * control and re-raises that control's HideWindow and RestoreWindow events as its own, so a host
 * window only needs to subscribe to this panel.
 */
using System;
using System.Windows;
using PriraTix.JalsaBex.Addins.Common.ViewModels;

namespace PriraTix.JalsaBex.Addins.Common.Views.Controls.IssueInformation
{
    /// <summary>
    /// Interaction logic for IssueInformationRightPanel.xaml
    /// </summary>
    public partial class IssueInformationRightPanel : UserControlBase<EditIssueViewModel>, IFocusControl
    {
        public event EventHandler? HideWindow;
        public event EventHandler? RestoreWindow;

        public IssueInformationRightPanel()
        {
            InitializeComponent();
        }

        public void SetInitialFocus()
        {
            this.IssueComments.SetInitialFocus();
        }

        /// <summary>
        /// The comments control's events are hooked when the panel loads. Until then, nothing from
        /// that control reaches the panel's subscribers.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            this.IssueComments.HideWindow += OnIssueCommentsHideWindow;
            this.IssueComments.RestoreWindow += OnIssueCommentsRestoreWindow;
        }

        private void OnIssueCommentsHideWindow(object? sender, EventArgs e)
        {
            // The panel becomes the sender, and the event args become EventArgs.Empty. Nothing is
            // raised if no handler is attached.
            HideWindow?.Invoke(this, EventArgs.Empty);
        }

        private void OnIssueCommentsRestoreWindow(object? sender, EventArgs e)
        {
            RestoreWindow?.Invoke(this, EventArgs.Empty);
        }
    }
}
