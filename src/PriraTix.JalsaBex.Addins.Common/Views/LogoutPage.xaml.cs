/*
 * Logout page that only loads its XAML layout.
 */
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

namespace PriraTix.JalsaBex.Addins.Common.Views;

public partial class LogoutPage : System.Windows.Controls.Page
{
    public LogoutPage()
    {
        InitializeComponent();
    }
}
