/*
 * Login page whose bindings resolve against the given LoginViewModel, which is set as its
 * DataContext after the layout loads.
 */
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;
using PriraTix.JalsaBex.Addins.Common.ViewModels;

namespace PriraTix.JalsaBex.Addins.Common.Views;

public partial class LoginPage : System.Windows.Controls.Page
{
    public LoginPage(LoginViewModel viewModel)
    {
        InitializeComponent();
        DataContext = viewModel;
    }
}
