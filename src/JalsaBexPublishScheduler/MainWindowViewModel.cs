/*
 * Starts the external executable named in the scheduler options and reports the job's progress
 * through JobStateChanged. ExecuteJobFromCommandLineArguments checks the path, then queues
 * ExecuteJobProcess on the current dispatcher. That method raises Running, builds the arguments
 * and starts the process, then raises Completed when the process exits, or Error if starting
 * throws. Every event is raised on the thread of the dispatcher that made the call.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Threading;
using JalsaBex.Common.WebAPI.Models.Model.v2.Enums;
using PriraTix.JalsaBex.Addins.Common.Scheduler;
using PriraTix.JalsaBex.Addins.Common.Models.Schedule;

namespace JalsaBexPublishScheduler;

internal class MainWindowViewModel
{
    private const string NAVISWORKS_AUTOMATED_PLUGIN_ID = "PriraTix.JalsaBexAutomatedPlugin.BIMO";
    public event EventHandler<PublishSchedulerEventArgs> JobStateChanged;

    public void ExecuteJobFromCommandLineArguments(SchedulerCommandLineOptions arguments)
    {
        // A missing executable is reported as Error right away, before anything is queued, and no
        // process is started.
        if (!System.IO.File.Exists(arguments.ExecutablePath))
        {
            OnJobStateChanged(new PublishSchedulerEventArgs(StatusType.Error, Resource.PublishScheduler_RevitNotFound));
            return;
        }

        // Background priority holds the launch until the dispatcher has finished its
        // higher-priority work, so the caller, the window constructor, returns first.
        Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, (Action)(() =>
        {
            ExecuteJobProcess(arguments);
        }));


    }

    private void ExecuteJobProcess(SchedulerCommandLineOptions options)
    {
        OnJobStateChanged(new PublishSchedulerEventArgs(StatusType.Running, Resource.PublishScheduler_Publish + " (" + options.TaskName + ") " + Resource.PublishScheduler_InProgress));

        Process process = new Process();
        try
        {
            process.StartInfo.FileName = options.ExecutablePath;
            process.StartInfo.UseShellExecute = true;

            // Check if it's Navisworks executed
            if (Path.GetFileName(options.ExecutablePath).Equals("roamer.exe", StringComparison.OrdinalIgnoreCase))
            {
                process.StartInfo.Arguments = $"-Exit -ExecuteAddInPlugin {NAVISWORKS_AUTOMATED_PLUGIN_ID} {CommandLineParser.Default.BuildCommandLineArguments(options)}";
            }
            else // Default to Revit
            {
                process.StartInfo.Arguments = $"{CommandLineParser.Default.BuildCommandLineArguments(options)} /nosplash";
            }

            process.StartInfo.WindowStyle = ProcessWindowStyle.Minimized;
            // Captured here because Process raises Exited on a thread-pool thread when no
            // SynchronizingObject is set; posting back keeps the event on this dispatcher's
            // thread. EnableRaisingEvents must be true for Exited to fire at all.
            Dispatcher dispatcher = Dispatcher.CurrentDispatcher;
            process.EnableRaisingEvents = true;
            // Any exit is reported as Completed, whatever its exit code.
            process.Exited += (sender, args) => dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)(() =>
                OnJobStateChanged(new PublishSchedulerEventArgs(StatusType.Completed, Resource.PublishScheduler_Publish + " (" + options.TaskName + ") " + Resource.PublishScheduler_Done))));
            process.Start();
        }
        catch (Exception)
        {
            // Any exception while setting up or starting the process is reported as Error, and the
            // window then exits after the balloon tip.
            OnJobStateChanged(new PublishSchedulerEventArgs(StatusType.Error, Resource.PublishScheduler_Publish + " (" + options.TaskName + ") " + Resource.PublishScheduler_Failed));
        }
    }

    protected virtual void OnJobStateChanged(PublishSchedulerEventArgs e)
    {
        JobStateChanged?.Invoke(this, e);
    }
}
