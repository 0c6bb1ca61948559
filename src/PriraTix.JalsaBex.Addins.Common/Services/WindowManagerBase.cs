/*
 * Creates add-in windows owned by the host's main window and keeps track of the open ones. Modal
 * windows are listed only while their ShowDialog call runs. Modeless windows are listed from Show
 * until their Closed event. The close methods loop over copies of the lists, because closing a
 * modeless window removes it from its list during the loop.
 */
using System.Windows;
using System.Windows.Interop;
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using PriraTix.JalsaBex.Addins.Common.Views;
using Unity;

namespace PriraTix.JalsaBex.Addins.Common.Services;

/// <summary>
/// Opens the add-ins' windows over the host's main window and keeps track of them.
/// </summary>
public abstract class WindowManagerBase : IWindowManager
{
    private readonly List<WindowBase> modalWindows = new();
    private readonly List<WindowBase> modelessWindows = new();

    public abstract IntPtr MainWindowHandle { get; }

    public TView CreateWindowInstance<TView>(ViewModel viewModel) where TView : WindowBase
    {
        // The view type needs a public constructor that takes the view model; otherwise Activator
        // throws.
        var view = (TView)Activator.CreateInstance(typeof(TView), viewModel);
        new WindowInteropHelper(view).Owner = MainWindowHandle;
        return view;
    }

    public bool ShowModalWindow<TView>(ViewModel viewModel) where TView : WindowBase
    {
        var view = CreateWindowInstance<TView>(viewModel);
        modalWindows.Add(view);
        try
        {
            // A null DialogResult and a false one both count as cancelled.
            return view.ShowDialog() == true;
        }
        finally
        {
            modalWindows.Remove(view);
        }
    }

    public bool ShowModalWindow<TView, TViewModel>() where TView : WindowBase where TViewModel : ViewModel =>
        ShowModalWindow<TView>(IocContainer.Instance.Resolve<TViewModel>());

    public void ShowModelessWindow<TView, TViewModel>() where TView : WindowBase where TViewModel : ViewModel =>
        ShowModelessWindow<TView>(() => IocContainer.Instance.Resolve<TViewModel>());

    public void ShowModelessWindow<TView>(Func<ViewModel> viewModelFactory) where TView : WindowBase
    {
        var view = CreateWindowInstance<TView>(viewModelFactory());
        modelessWindows.Add(view);
        // Closed is raised only when the window really closes, so a window that cancels its
        // Closing stays in the list.
        view.Closed += (_, _) => modelessWindows.Remove(view);
        view.Show();
    }

    public List<WindowBase> GetModelessJalsaBexWindows() => modelessWindows.ToList();

    public void CloseAllJalsaBexModalWindows()
    {
        foreach (var window in modalWindows.ToList())
        {
            window.Close();
        }
    }

    public bool CloseModelessJalsaBexWindows()
    {
        foreach (var window in modelessWindows.ToList())
        {
            window.Close();
        }

        // True only if every modeless window actually closed; a window that cancelled its closing
        // keeps the count above zero.
        return modelessWindows.Count == 0;
    }
}
