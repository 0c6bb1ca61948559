using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace PriraTix.JalsaBex.Addins.Common.Views.Controls;

/// <summary>
/// This custom context menu is to show the menu (in correct position) on the right click event, even change the DataContext on the right click event.
/// Regular <see cref="ContextMenu"/> will ignore the dependency property changes of <see cref="UIElement.ContextMenu"/>, if we want to change the DataContext
/// on the right click we have to clone the menu and assign to it the changes (most of time we can use a bit of hack to manually set the DataContext)
/// but if we want to change the whole or part of the menu items, the ContextMenu.Opened even will not be raised. Because already opened without
/// waiting for the event Opened to be handled.
/// This class subscribes the ContextMenu.Closed: when the menu is already open, it sets <see cref="ContextMenu.IsOpen"/> to false
/// and waits until the Closed event is raised.
/// After that raise <see cref="Action"/> to change the DataContext on the right click, before the menu is opened.
/// Then we can set the IsOpen to true again.
/// </summary>
public class CustomContextMenu : ContextMenu
{
    private Action beforeShowMenuAction;

    /// <summary>
    /// Set by the Opened and Closed events rather than read from IsOpen, because IsOpen turns false
    /// before Closed is raised.
    /// </summary>
    private bool isActuallyOpen;
    private bool isShowMenuScheduled;

    public CustomContextMenu()
    {
        Opened += CustomContextMenu_Opened;
        Closed += CustomContextMenu_Closed;
    }

    public void Show(Action beforeShowMenuCallback)
    {
        // Checked now because the callback only runs later on the dispatcher, where a null would
        // fail away from the caller.
        _ = beforeShowMenuCallback ?? throw new ArgumentNullException(nameof(beforeShowMenuCallback));

        if (!isActuallyOpen)
        {
            ShowMenuInternal(beforeShowMenuCallback);
        }
        else
        {
            isShowMenuScheduled = true;
            // A second Show before Closed replaces the pending callback; only the last one runs.
            beforeShowMenuAction = beforeShowMenuCallback;
            IsOpen = false;
        }
    }

    private void CustomContextMenu_Closed(object sender, RoutedEventArgs routedEventArgs)
    {
        isActuallyOpen = false;
        if (isShowMenuScheduled)
        {
            isShowMenuScheduled = false;
            ShowMenuInternal(beforeShowMenuAction);
        }
    }

    private void ShowMenuInternal(Action beforeShowMenuCallback)
    {
        // Runs on the calling thread's dispatcher, so Show must be called from the UI thread.
        // ContextIdle waits for pending input to finish, letting the callback change the
        // DataContext before the menu opens.
        Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.ContextIdle,
            new Action(() =>
            {
                beforeShowMenuCallback();
                IsOpen = true;
            }));
    }

    private void CustomContextMenu_Opened(object sender, RoutedEventArgs e)
    {
        isActuallyOpen = true;
    }
}
