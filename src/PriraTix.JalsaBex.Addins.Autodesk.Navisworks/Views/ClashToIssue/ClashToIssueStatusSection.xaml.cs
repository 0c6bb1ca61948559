/*
 * Code-behind for the status section of the clash-to-issue view, typed to ClashToIssueViewModel.
 * It loads its XAML and declares a Checked handler for the status-update check box.
 */
using System.Windows;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.ViewModels;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Views.Controls;
using PriraTix.JalsaBex.Addins.Common.Views;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Views.ClashToIssue
{
    public partial class ClashToIssueStatusSection : UserControlBase<ClashToIssueViewModel>
    {
        public ClashToIssueStatusSection()
        {
            InitializeComponent();
        }

        private void CheckBoxUpdateJalsaBexStatus_Checked(object sender, RoutedEventArgs e)
        {
        }
    }
}
