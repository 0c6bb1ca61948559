/*
 * Page shown while a login is in progress; it only loads its XAML layout and has no logic of its
 * own.
 */
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

namespace PriraTix.JalsaBex.Addins.Common.Views
{
    /// <summary>
    /// Interaction logic of LoginInProgressPage.xaml
    /// </summary>
    public partial class LoginInProgressPage : System.Windows.Controls.Page
    {
        public LoginInProgressPage()
        {
            InitializeComponent();
        }
    }
}
