/*
 * Window for editing several issues together; the view model goes to the base class and the
 * constructor only loads the layout.
 */
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using PriraTix.JalsaBex.Addins.Common.ViewModels;

namespace PriraTix.JalsaBex.Addins.Common.Views;

public partial class MultiEditIssuesWindow : TypedWindowBase<MultiEditIssuesViewModel>
{
    public MultiEditIssuesWindow(MultiEditIssuesViewModel viewModel) : base(viewModel)
    {
        InitializeComponent();
    }
}
