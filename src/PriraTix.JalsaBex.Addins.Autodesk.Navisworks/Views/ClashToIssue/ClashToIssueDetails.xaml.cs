/*
 * Code-behind for the clash-to-issue details control, typed to ClashToIssueViewModel through
 * UserControlBase. It only loads its XAML, and its behaviour comes from markup and the view model.
 */
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Utils;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.ViewModels;
using PriraTix.JalsaBex.Addins.Common.Views;
using System.Windows.Controls;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Views.ClashToIssue
{
    /// <summary>
    /// Interaction logic for ClashToIssueDetails.xaml
    /// </summary>
    public partial class ClashToIssueDetails : UserControlBase<ClashToIssueViewModel>
    {

        public ClashToIssueDetails()
        {
            InitializeComponent();
        }
    }
}
