/*
 * Code-behind for the issue change sets view, which only loads its XAML.
 */
namespace PriraTix.JalsaBex.Addins.Common.Views;

using System.Windows.Controls;

public partial class IssueChangeSets : UserControl
{
    public IssueChangeSets() => InitializeComponent();
}
