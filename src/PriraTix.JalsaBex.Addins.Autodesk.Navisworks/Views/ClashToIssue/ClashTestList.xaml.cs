/*
 * Code-behind for a clash-test list control typed to ClashToIssueViewModel through
 * UserControlBase. It only loads its XAML.
 */
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.ViewModels;
using PriraTix.JalsaBex.Addins.Common.Views;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Views.ClashToIssue
{
    /// <summary>
    /// Interaction logic for ClashTestList.xaml
    /// </summary>
    public partial class ClashTestList : UserControlBase<ClashToIssueViewModel>
    {
        public ClashTestList()
        {
            InitializeComponent();
        }
    }
}
