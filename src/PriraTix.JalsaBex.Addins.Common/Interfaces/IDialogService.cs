using System;
using System.Windows;
using System.Windows.Threading;

namespace PriraTix.JalsaBex.Addins.Common.Interfaces;

/// <summary>
/// Defines a service for generic management of showing user feedback dialogs and messages.
/// </summary>
public interface IDialogService
{
    /// <summary>
    /// Shows a basic message box as a modal dialog, generic convenience method, which can be used even in non UI thread environment. For finer control use directly the more specific method.
    /// </summary>
    /// <param name="args">The message displayed to the user</param>
    void ShowModalMessage(ShowMessageEventArgs args);

    /// <summary>
    /// Works same as previous signature but defines the owner of the message box.
    /// </summary>
    void ShowModalMessage(ShowMessageEventArgs args, Window ownerWindow);

    /// <summary>
    /// Shows a dialog with the specified owner handle.
    /// </summary>
    /// <param name="args">The arguments performing formatting of the modal message box.</param>
    /// <param name="ownerWindowHandle">Handle of the owner window.</param>
    void ShowModalMessage(ShowMessageEventArgs args, IntPtr ownerWindowHandle);

    /// <summary>
    /// Displays an error message to the user if an unhandled exception occurs. Use this method when exception is caused by user action (e.g., button click).
    /// This method can only be called from the main thread!
    /// </summary>
    /// <param name="headerMessage">The header message accompanying the dialog.</param>
    /// <param name="exception">The exception.</param>
    void DisplayUnhandledException(string headerMessage, Exception exception, Dispatcher currentDispatcher);

    /// <summary>
    /// Same as the overload above but without an explicit dispatcher argument.
    /// </summary>
    void DisplayUnhandledException(string headerMessage, Exception exception);

    /// <summary>
    /// Use this method to wrap whatever action on UI thread that may produce exception that needs to be presented to the user (in dialog)
    /// </summary>
    void OnUIThread(Action action, bool displayErrorToUser, Dispatcher currentDispatcher);
}
