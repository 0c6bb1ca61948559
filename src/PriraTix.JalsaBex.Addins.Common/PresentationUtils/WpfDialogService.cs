/*
 * Shows task dialogs for messages and errors and runs actions on a UI dispatcher. Every message
 * ends in the handle overload of ShowModalMessage, which builds the dialog, shows it under an
 * owner, unhooks the hyperlink handler and writes the pressed button to args.Result.
 * DisplayUnhandledException chooses the header, message and detail text by exception type and
 * sends them along that path, owned by the window manager's main window. OnUIThread runs an action
 * inline on the dispatcher thread, or otherwise hands it to DispatcherHelper together with an
 * error handler chosen by displayErrorToUser.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using PriraTix.JalsaBex.Addins.Common.Exceptions;
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.Properties;
using PriraTix.JalsaBex.Addins.Common.Utils;
using Ookii.Dialogs.Wpf;

namespace PriraTix.JalsaBex.Addins.Common.PresentationUtils
{
    public partial class WpfDialogService : IDialogService
    {
        /// <summary>
        /// Supplies the owner handle for messages that name no owner.
        /// </summary>
        private readonly IWindowManager windowManager;
        /// <summary>
        /// Dispatcher used by the two-argument DisplayUnhandledException.
        /// </summary>
        private readonly Dispatcher mainUiThreadDispatcher;

        public WpfDialogService(IWindowManager windowManager, Dispatcher dispatcher)
        {
            this.windowManager = windowManager;
            mainUiThreadDispatcher = dispatcher;
        }

        public void ShowModalMessage(ShowMessageEventArgs args)
        {
            ShowModalMessage(args, windowManager.MainWindowHandle);
        }

        public void ShowModalMessage(ShowMessageEventArgs args, Window ownerWindow)
        {
            // GetValidWindowHandleOrDefault turns the WPF window into the native handle that the
            // handle overload uses.
            ShowModalMessage(args, GetValidWindowHandleOrDefault(ownerWindow));
        }

        public void ShowModalMessage(ShowMessageEventArgs args, IntPtr ownerWindowHandle)
        {
            // The using disposes the dialog even when showing it throws. In that case args.Result
            // is left unchanged.
            using (var taskDialog = CreateTaskDialog(args))
            {
                /*
                 * Use TaskDialog.ShowDialog(IntPtr) when the loaded Ookii.Dialogs.Wpf version provides it.
                 */
                var showModalMethodWithOwnerHandle = typeof(TaskDialog).GetMethod(
                    "ShowDialog",
                    System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic,
                    null,
                    new Type[] { typeof(IntPtr) },
                    null
                );
                TaskDialogButton button;
                // The non-public ShowDialog(IntPtr) is looked up by reflection on every call. When
                // it is found, the dialog is owned directly by the native handle, and any
                // exception it throws arrives wrapped in TargetInvocationException.
                if (showModalMethodWithOwnerHandle != null)
                {
                    button = (TaskDialogButton)showModalMethodWithOwnerHandle.Invoke(taskDialog, new object[] { ownerWindowHandle });
                }

                /*
                 * Need to use owner and ensure it's a WPF window
                 * When switching design, the previous main window could be already ShoutDown or a totally different window type
                 * In this case let's fetch the current Main Window
                 */
                else
                {
                    // The handle is matched against the open WPF windows. If none matches, the
                    // main window is used, and the owner may still be null when there is no
                    // Application or main window.
                    var window = Application.Current?.Windows.OfType<Window>().FirstOrDefault(w => w.GetHandle() == ownerWindowHandle);
                    button = taskDialog.ShowDialog(window ?? GetDefaultOwnerWindow());
                }

                // Detaching the handler before disposal leaves the dialog with no reference to
                // this service.
                UnsubscribeDialogEvents(taskDialog);
                // Example: pressing Yes in a YesNo dialog gives MessageResult.Yes.
                args.Result = GetMessageResult(button);
            }
        }

        public void DisplayUnhandledException(string headerMessage, Exception exception, Dispatcher currentDispatcher)
        {
            // When called from another thread, the call re-enters synchronously on
            // currentDispatcher, where CheckAccess then passes. A null dispatcher skips this step
            // and shows the dialog on the calling thread.
            if (currentDispatcher != null && !currentDispatcher.CheckAccess())
            {
                currentDispatcher.Invoke(() => DisplayUnhandledException(headerMessage, exception, currentDispatcher));
                return;
            }

            // Tested before ApiException so this case keeps its own layout: no header, no details,
            // only the message.
            if (exception is ApiExpiredSubscriptionException)
            {
                DisplayApiExceptionMessageBox(string.Empty, exception.Message, string.Empty);
            }                       
            else if (exception is ApiException)
            {
                DisplayApiExceptionMessageBox(headerMessage, exception);
            }
            else if (exception is ConnectivityFailureException)
            {
                // The details hold the full exception text, which includes any inner exceptions.
                DisplayApiExceptionMessageBox(headerMessage, Resources.Error_NoInternetConnection, exception.ToString());
            }            
            else if (exception is ApiRefreshTokenExpiredException)
            {
                // Not displayed here.
            }
            else
            {
                DisplayApiExceptionMessageBox(headerMessage, exception);
            }
        }

        public void DisplayUnhandledException(string headerMessage, Exception exception)
        {
            DisplayUnhandledException(headerMessage, exception, mainUiThreadDispatcher);
        }

        private void DisplayApiExceptionMessageBox(string headerMessage, Exception exception)
        {
            // The stack trace is null for an exception that was never thrown, and CreateTaskDialog
            // then omits the details section.
            DisplayApiExceptionMessageBox(headerMessage, exception.Message, exception.StackTrace);
        }

        private void DisplayApiExceptionMessageBox(string headerMessage, string message, string expandedInformation)
        {
            // Error dialogs always get one OK button, the generic error title and a width of 350,
            // and they are owned by the main window handle.
            var eventArgs = new ShowMessageEventArgs(
                headerMessage,
                Resources.Error_GenericErrorWindowTitle,
                MessageType.Error,
                MessageButton.OK,
                width: 350)
            {
                ContentMessage = message,
                ExpandedInformation = expandedInformation
            };

            ShowModalMessage(eventArgs);
        }

        public void OnUIThread(Action action, bool displayErrorToUser, Dispatcher currentDispatcher)
        {
            Action<Exception> handleErrorDelegate;
            if (displayErrorToUser)
            {
                handleErrorDelegate = ex => DisplayUnhandledException(Resources.Error_Unexpected, ex);
            }
            else
            {
                // With displayErrorToUser false, errors are dropped silently.
                handleErrorDelegate = ex => { return; };
            }

            Action wrapper;
            // currentDispatcher must not be null, because CheckAccess runs outside the try. The
            // flag also decides whether the catch below reports errors.
            var onUiThread = currentDispatcher.CheckAccess();
            if (onUiThread)
            {
                // On the dispatcher thread the action runs inline, and its exceptions reach the
                // catch below.
                wrapper = action;
            }
            else
            {
                /* Update the dispatcher if it has started shutting down */
                if (currentDispatcher.HasShutdownStarted)
                {
                    // Dispatcher.CurrentDispatcher is the calling thread's dispatcher and is
                    // created if missing, so TryInvoke gets it instead of the one shutting down.
                    currentDispatcher = Dispatcher.CurrentDispatcher;
                }

                wrapper = () =>
                {
                    // On this path DispatcherHelper.TryInvoke receives the error handler.
                    DispatcherHelper.TryInvoke(currentDispatcher, action, handleErrorDelegate);
                };
            }

            try
            {
                wrapper();
            }
            catch (Exception ex)
            {
                // Exceptions that escape the off-thread path are swallowed. Only inline runs
                // report errors through the handler.
                if (onUiThread)
                {
                    handleErrorDelegate(ex);
                }
            }
        }

        private TaskDialog CreateTaskDialog(ShowMessageEventArgs args)
        {
            // The icon comes from GetTaskDialogIcon, and the width and hyperlink option come
            // straight from args.
            var taskDialog = new TaskDialog()
            {
                WindowTitle = args.Title,
                MainInstruction = args.MainInstruction,
                Content = args.ContentMessage,
                MainIcon = GetTaskDialogIcon(args.Type),
                Width = args.Width,
                EnableHyperlinks = args.EnableHyperlinks,
            };

            try
            {
                // Blank detail text leaves the dialog without an expandable section.
                if (!string.IsNullOrWhiteSpace(args.ExpandedInformation))
                {
                    taskDialog.ExpandedInformation = args.ExpandedInformation;
                }

                foreach (var taskDialogButton in GetTaskDialogButtons(args.Button))
                {
                    taskDialog.Buttons.Add(taskDialogButton);
                }

                // Paired with UnsubscribeDialogEvents in ShowModalMessage.
                taskDialog.HyperlinkClicked += OnHyperlinkClicked;
            }
            catch (Exception)
            {
                // The dialog is disposed before rethrowing because the caller never receives it
                // and so cannot dispose it.
                taskDialog.Dispose();
                throw;
            }

            return taskDialog;
        }

        private void UnsubscribeDialogEvents(TaskDialog dialog)
        {
            dialog.HyperlinkClicked -= OnHyperlinkClicked;
        }

        private void OnHyperlinkClicked(object sender, HyperlinkClickedEventArgs e)
        {
            // Href must be an absolute URI. A relative or malformed value throws
            // UriFormatException inside the click handler.
            var uri = new Uri(e.Href);

            Process.Start(new ProcessStartInfo
            {
                FileName = Uri.UnescapeDataString(uri.IsFile ? uri.AbsolutePath : uri.AbsoluteUri),
                UseShellExecute = true
            });
        }

        private static Window GetDefaultOwnerWindow()
        {
            // Null when there is no current Application or it has no main window.
            return Application.Current?.MainWindow;
        }

        private static List<TaskDialogButton> GetTaskDialogButtons(MessageButton button)
        {
            var taskDialogButtons = new List<TaskDialogButton>();

            // OK uses the built-in Ok type, and every other choice is a text button from the
            // resources, which GetMessageResult later matches by text.
            switch (button)
            {
                case MessageButton.OK:
                    taskDialogButtons.Add(new TaskDialogButton(ButtonType.Ok));
                    break;
                case MessageButton.Cancel:
                    taskDialogButtons.Add(new TaskDialogButton(Resources.Cancel));
                    break;
                case MessageButton.OkCancel:
                    // OkCancel is the only case that marks a default button.
                    taskDialogButtons.Add(new TaskDialogButton(ButtonType.Ok) { Default = true });
                    taskDialogButtons.Add(new TaskDialogButton(Resources.Cancel));
                    break;
                case MessageButton.YesNoCancel:
                    taskDialogButtons.Add(new TaskDialogButton(Resources.Yes));
                    taskDialogButtons.Add(new TaskDialogButton(Resources.No));
                    taskDialogButtons.Add(new TaskDialogButton(Resources.Cancel));
                    break;
                case MessageButton.YesNo:
                    taskDialogButtons.Add(new TaskDialogButton(Resources.Yes));
                    taskDialogButtons.Add(new TaskDialogButton(Resources.No));
                    break;
                case MessageButton.Close:
                    taskDialogButtons.Add(new TaskDialogButton(Resources.Close));
                    break;
                default:
                    // Unknown values fall back to a single OK button.
                    taskDialogButtons.Add(new TaskDialogButton(ButtonType.Ok));
                    break;
            }
            return taskDialogButtons;
        }

        private static TaskDialogIcon GetTaskDialogIcon(MessageType messageType)
        {
            switch (messageType)
            {
                case MessageType.Error:
                    {
                        return TaskDialogIcon.Error;
                    }

                case MessageType.Warning:
                    {
                        return TaskDialogIcon.Warning;
                    }
                case MessageType.Information:
                    {
                        return TaskDialogIcon.Information;
                    }
                default:
                    // Every other message type gets the Custom icon.
                    return TaskDialogIcon.Custom;
            }
        }

        private static MessageResult GetMessageResult(TaskDialogButton button)
        {
            // No returned button maps to None.
            if (button == null)
            {
                return MessageResult.None;
            }

            // The Ok button is matched by its type, and text buttons are matched by their resource
            // strings.
            if (button.ButtonType == ButtonType.Ok)
            {
                return MessageResult.Ok;
            }

            if (button.Text == Resources.Cancel)
            {
                return MessageResult.Cancel;
            }

            if (button.Text == Resources.Yes)
            {
                return MessageResult.Yes;
            }

            if (button.Text == Resources.No)
            {
                return MessageResult.No;
            }

            // Reached by a Close button unless its text equals the Cancel, Yes or No text.
            return MessageResult.None;
        }
    }
}
