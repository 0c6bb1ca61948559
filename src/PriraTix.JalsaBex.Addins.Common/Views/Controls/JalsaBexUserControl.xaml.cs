using System.Configuration;
using System.Windows;
using System.Windows.Controls;
using PriraTix.JalsaBex.Addins.Common.PresentationUtils;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using Unity;

namespace PriraTix.JalsaBex.Addins.Common.Views.Controls;

/// <summary>
/// The add-in's main panel. It shows one page at a time (sign-in, issues list, point picking, ...), each with its
/// view model as data context; it starts on the sign-in page.
/// </summary>
public partial class JalsaBexUserControl : UserControl, IPageNavigator
{
    /// <summary>
    /// Set by every page shown. A later Loaded, such as the control being reloaded, then does not
    /// send the user back to the sign-in page.
    /// </summary>
    private bool hasNavigated;

    public JalsaBexUserControl()
    {
        InitializeComponent();

        // Pages are shown one after the other, never gone back to: keep no journal.
        PageFrame.Navigated += (_, _) =>
        {
            while (PageFrame.CanGoBack)
            {
                PageFrame.RemoveBackEntry();
            }
        };
        Loaded += (_, _) =>
        {
            if (!hasNavigated)
            {
                NavigateToPage<LoginPage, LoginViewModel>();
            }
        };
    }

    /// <summary>
    /// The add-in's configuration file (the add-in assembly's .config), opened by the bootstrapper.
    /// </summary>
    public static Configuration JalsaBexConfiguration { get; set; }

    /// <summary>
    /// Shows the page <typeparamref name="TPage"/> with the view model <typeparamref name="TViewModel"/>, both
    /// resolved from the container, and activates the view model when it is <see cref="IActivatable"/>.
    /// </summary>
    public void NavigateToPage<TPage, TViewModel>()
        where TPage : System.Windows.Controls.Page
        where TViewModel : ViewModel
    {
        // Navigation can be asked for from any thread, but the frame may only be touched on its
        // own thread. The call is therefore run again there, and this call waits for it.
        if (!Dispatcher.CheckAccess())
        {
            Dispatcher.Invoke(NavigateToPage<TPage, TViewModel>);
            return;
        }

        var viewModel = IocContainer.Instance.Resolve<TViewModel>();
        ShowPage(IocContainer.Instance.Resolve<TPage>(), viewModel);

        // Activation comes only after the page is shown with the view model as its data context.
        if (viewModel is IActivatable activatable)
        {
            activatable.Activate();
        }
    }

    /// <summary>
    /// Shows the page <typeparamref name="TPage"/>, resolved from the container, with the given view model (the view
    /// model already shown, moving itself to another page: it is not activated again).
    /// </summary>
    public void NavigateToPage<TPage>(ViewModel viewModel) where TPage : System.Windows.Controls.Page
    {
        if (!Dispatcher.CheckAccess())
        {
            Dispatcher.Invoke(() => NavigateToPage<TPage>(viewModel));
            return;
        }

        ShowPage(IocContainer.Instance.Resolve<TPage>(), viewModel);
    }

    private void ShowPage(System.Windows.Controls.Page page, ViewModel viewModel)
    {
        hasNavigated = true;
        page.DataContext = viewModel;
        PageFrame.Navigate(page);
    }
}
