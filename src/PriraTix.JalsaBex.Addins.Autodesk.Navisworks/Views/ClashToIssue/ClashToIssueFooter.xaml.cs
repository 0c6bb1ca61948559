/*
 * Code-behind for the clash-to-issue footer, typed to ClashToIssueViewModel. A click on its cancel
 * button is raised again as the control's own CancelButtonClick event, so the hosting window
 * decides what cancelling does.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Properties;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.ViewModels;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Views.Controls;
using PriraTix.JalsaBex.Addins.Common.Views;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Views.ClashToIssue
{
    /// <summary>
    /// Interaction logic for ClashToIssueFooter.xaml
    /// </summary>
    public partial class ClashToIssueFooter : UserControlBase<ClashToIssueViewModel>
    {
        public event EventHandler CancelButtonClick;

        public ClashToIssueFooter()
        {
            InitializeComponent();
        }

        private void ButtonCancel_OnClick(object sender, RoutedEventArgs e)
        {
            // The null-conditional call skips raising the event when no handler is attached, for
            // example before the host window has subscribed.
            CancelButtonClick?.Invoke(this, new EventArgs());
        }
    }
}
