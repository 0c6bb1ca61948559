/*
 * Runs a hidden tray-icon window that launches one scheduled publish job from command-line options
 * and exits when the job ends. The constructor hides the window, parses the options and hands them
 * to MainWindowViewModel. Its JobStateChanged events come back to OnNotifyJobState and are shown
 * as tray balloon tips. Error, Cancelled and Completed states schedule ExitApplication two seconds
 * later, while the Exit menu item and button call it at once. Closing the window in any other way
 * only hides it, because OnClosing cancels the close until the exiting flag is set.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;
using WinForms = System.Windows.Forms;
using PriraTix.JalsaBex.Addins.Common.Utils;
using JalsaBex.Common.WebAPI.Models.Model.v2.Enums;
using PriraTix.JalsaBex.Addins.Common.Scheduler;
using PriraTix.JalsaBex.Addins.Common.Models.Schedule;

namespace JalsaBexPublishScheduler;

public partial class MainWindow : Window
{
    private const string PUBLISH_SCHEDULER_APP = "Telrevex Konekt Publish Scheduler";
    private const string WINDOWS_TASK_SCHEDULER_PROCESS = "taskschd";
    private WinForms.NotifyIcon notifyIcon;
    /// <summary>
    /// Set only by ExitApplication; while it is false, OnClosing cancels every close request, so
    /// the window only hides.
    /// </summary>
    private bool exiting;
    private readonly MainWindowViewModel mainWindowViewModel;

    public MainWindow()
    {
        InitializeComponent();
        ShowInTaskbar = true;
        mainWindowViewModel = new MainWindowViewModel();
        // Subscribed before the job starts below, so an Error that the view model raises
        // synchronously for a missing executable still reaches the tray.
        mainWindowViewModel.JobStateChanged += OnNotifyJobState;
        DataContext = mainWindowViewModel;
        CreateSystemTrayIcon();
        // Runs on every close, including the final one from ExitApplication, because
        // base.OnClosing raises Closing after OnClosing has decided whether to cancel.
        Closing += HideMainWindow;
        ExecuteJobFromCommandLineArguments();
    }

    private void ExecuteJobFromCommandLineArguments()
    {
        HideMainWindow();

        // A null result means there are no usable scheduler options, so the app shuts down instead
        // of starting a job.
        var args = CommandLineParser.Default.ParseSchedulerOptions();
        if (args == null)
        {
            ExitApplication();
            return;
        }

        mainWindowViewModel.ExecuteJobFromCommandLineArguments(args);
    }

    #region NotifyActions

    private void OnNotifyJobState(object sender, PublishSchedulerEventArgs publishSchedulerEventArgs)
    {
        // Cancelled, Error and Completed end the app once the tip has had time to show; Waiting
        // and Running only update the tip and the tooltip text.
        switch (publishSchedulerEventArgs.JobStatus)
        {
            case StatusType.Cancelled:
            case StatusType.Error:
                ShowBalloonTipInfo(WinForms.ToolTipIcon.Error, publishSchedulerEventArgs.MessageStr);
                ExitAfterBalloonTip();
                break;
            case StatusType.Waiting:
                ShowBalloonTipInfo(WinForms.ToolTipIcon.None, publishSchedulerEventArgs.MessageStr);
                break;
            case StatusType.Running:
                ShowBalloonTipInfo(WinForms.ToolTipIcon.None, publishSchedulerEventArgs.MessageStr);
                break;
            case StatusType.Completed:
                ShowBalloonTipInfo(WinForms.ToolTipIcon.None, publishSchedulerEventArgs.MessageStr);
                ExitAfterBalloonTip();
                break;
            default:
                // Any other StatusType value throws here rather than being ignored.
                throw new ArgumentOutOfRangeException(nameof(publishSchedulerEventArgs), publishSchedulerEventArgs.JobStatus, "Unexpected job status.");
        }
    }

    private void CreateSystemTrayIcon()
    {
        notifyIcon = new WinForms.NotifyIcon();
        notifyIcon.Icon = JalsaBexPublishScheduler.Properties.Resources.LogoJalsaBexNoTitle;
        notifyIcon.Visible = true;
        notifyIcon.ContextMenuStrip = new WinForms.ContextMenuStrip();
        notifyIcon.ContextMenuStrip.Items.Add("Exit").Click += (s, e) => ExitApplication();
    }

    private void ExitApplication()
    {
        // Must be set before Close, so that OnClosing lets this close through.
        exiting = true;
        Close();

        if (notifyIcon != null)
        {
            // Disposing removes the tray icon, and setting it to null turns any later
            // ShowBalloonTipInfo call into a no-op.
            notifyIcon.Dispose();
            notifyIcon = null;
        }
    }

    private void ExitAfterBalloonTip()
    {
        // The 2000 ms interval matches the balloon timeout passed in ShowBalloonTipInfo, so the
        // last message gets its display time before exit. Stopping the timer inside the tick makes
        // it fire only once.
        var timer = new DispatcherTimer(DispatcherPriority.Normal, Dispatcher) { Interval = TimeSpan.FromMilliseconds(2000) };
        timer.Tick += (s, e) =>
        {
            timer.Stop();
            ExitApplication();
        };
        timer.Start();
    }

    private void HideMainWindow(object sender, CancelEventArgs e)
    {
        HideMainWindow();
    }

    private void HideMainWindow()
    {
        WindowState = WindowState.Minimized;
        Hide();
    }

    protected override void OnClosing(CancelEventArgs e)
    {
        if (!exiting)
        {
            e.Cancel = true;
        }

        base.OnClosing(e);
    }

    #endregion 

    #region UIControlEvents

    private void ButtonExitOnClick(object sender, RoutedEventArgs e)
    {
        ExitApplication();
    }

    #endregion

    private void ShowBalloonTipInfo(WinForms.ToolTipIcon icon, string msg)
    {
        // Any exception from showing the tip or setting the tooltip text is swallowed, so a
        // notification problem never interrupts the job flow.
        try
        {
            if (notifyIcon != null)
            {
                // Empty messages are skipped. A null message does not equal string.Empty, so it
                // goes on to the calls below.
                if (msg == string.Empty)
                    return;

                notifyIcon.ShowBalloonTip(2000, PUBLISH_SCHEDULER_APP, msg, icon);
                notifyIcon.Text = msg;
            }
        }
        catch
        {
        }
    }
 
    public static bool WasStartedByWindowsTaskScheduler()
    {
        // Compares the parent process name, which has no extension, case-sensitively with
        // taskschd.
        return ParentProcessUtilities.GetParentProcess().ProcessName == WINDOWS_TASK_SCHEDULER_PROCESS;
    }

    
}

/// <summary>
/// Carries a job status and the message text shown for it in the tray.
/// </summary>
internal class PublishSchedulerEventArgs : EventArgs
{
    public PublishSchedulerEventArgs(StatusType jobStatus, string messageStr)
    {
        this.JobStatus = jobStatus;
        this.MessageStr = messageStr;
    }

    public StatusType JobStatus { get; set; }

    public string MessageStr { get; set; }
}
