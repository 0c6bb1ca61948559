using System;
using System.Collections.Generic;

using PriraTix.JalsaBex.Addins.Common.ViewModels;
using PriraTix.JalsaBex.Addins.Common.Views;

namespace PriraTix.JalsaBex.Addins.Common.Interfaces;

public interface IWindowManager
{
    /// <summary>
    /// Handle of jalsaBex's main window (e.g. the addin's parent window). This property will return IntPtr.Zero if CreateWindowInstance has not yet been called.
    /// </summary>
    IntPtr MainWindowHandle { get; }

    /// <summary>
    /// Create a window instance if it represents the main jalsaBex window, e.g its handle should become the MainWindowHandle
    /// </summary>
    TView CreateWindowInstance<TView>(ViewModel viewModel) where TView : WindowBase;

    /// <summary>
    /// Programmatically brings to foreground current jalsaBex modal window.
    /// </summary>
    /// <typeparam name="TView">Type of view of the window.</typeparam>
    /// <param name="viewModel">The view model of the view.</param>
    /// <returns>Bool value corresponding to result of the DialogResult property of WindowBase, see its documentation for more information.</returns>
    bool ShowModalWindow<TView>(ViewModel viewModel) where TView : WindowBase;

    /// <summary>
    /// Creates jalsaBex modal window with defined view model and view type and returns DialogResult of such window (i.e. true / false / null).
    /// </summary>
    /// <typeparam name="TView">Type of the view.</typeparam>
    /// <typeparam name="TViewModel">Type of the view model.</typeparam>
    /// <returns>Bool value corresponding to result of the DialogResult property of WindowBase, see its documentation for more information.</returns>
    bool ShowModalWindow<TView, TViewModel>()
        where TView : WindowBase
        where TViewModel : ViewModel;

    /// <summary>
    /// The view model is created from its type, and the window does not block the caller.
    /// </summary>
    void ShowModelessWindow<TView, TViewModel>() where TView : WindowBase where TViewModel : ViewModel;

    /// <summary>
    /// The factory supplies the view model for the new modeless window.
    /// </summary>
    void ShowModelessWindow<TView>(Func<ViewModel> viewModelFactory) where TView : WindowBase;

    List<WindowBase> GetModelessJalsaBexWindows();
    void CloseAllJalsaBexModalWindows();
    /// <returns>Whether all modeless windows were successfully closed</returns>
    bool CloseModelessJalsaBexWindows();
}
