/*
 * Code-behind for the issue attachments view; its constructor only loads the XAML.
 */
namespace PriraTix.JalsaBex.Addins.Common.Views;

using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

public partial class IssueAttachments : UserControl
{
    public IssueAttachments() => InitializeComponent();
}
