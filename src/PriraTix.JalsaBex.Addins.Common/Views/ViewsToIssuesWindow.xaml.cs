using PriraTix.JalsaBex.Addins.Common.ViewModels;

namespace PriraTix.JalsaBex.Addins.Common.Views;

/// <summary>
/// Views to issues: the options, the views to pick from and those picked, and the publish button.
/// </summary>
public partial class ViewsToIssuesWindow : TypedWindowBase<ViewsToIssuesViewModel>
{
    /// <summary>
    /// The base class sets the view model as data context and initializes it once the window has
    /// loaded.
    /// </summary>
    public ViewsToIssuesWindow(ViewsToIssuesViewModel viewModel) : base(viewModel)
    {
        InitializeComponent();
    }
}
