/*
 * Keeps each scheduled job in two places: as an automated-task record on the server, through the
 * API client, and as a Windows Task Scheduler task in a "JalsaBex" folder, named by the
 * server-assigned task id. Registration saves to the server first, because the returned id names
 * the Windows task and goes into the scheduler executable's command line. New registration and
 * updates share one definition-building sequence: basic properties, then settings, trigger and
 * action. Deletion removes the server record, then the local task. Subclasses supply the mapping
 * from a v2 server task to a job object.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Threading.Tasks;
using System.Windows;
using Microsoft.Win32.TaskScheduler;
using PriraTix.JalsaBex.Addins.Common.Models.Schedule;
using PriraTix.JalsaBex.Addins.Common.Properties;
using PriraTix.JalsaBex.Addins.Common.Providers;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Common.Utils;
using PriraTix.JalsaBex.Addins.Common.ViewModels.Scheduling;
using JalsaBex.Common.WebAPI.Models;
using JalsaBex.Common.WebAPI.Models.Model.v2.Enums;
using ApiVersion = PriraTix.JalsaBex.Addins.Common.Models.ApiVersion;
using AutomatedTask = JalsaBex.Common.WebAPI.Models.Model.v2.AutomatedTask;
using PriraTix.JalsaBex.Data.Exceptions;

namespace PriraTix.JalsaBex.Addins.Common.Scheduler
{
    /// <summary>
    /// Subclasses only have to implement MapWebApiAutomatedTaskV2; saving, registering, updating
    /// and deleting are shared here.
    /// </summary>
    public abstract class ScheduleJobManagerBase
    {
        private readonly JalsaBexApiClient apiClient;
        private readonly SchedulerPathProvider schedulerPathProvider;
        private readonly SchedulerLogger schedulerLogger;

        private readonly PriraTix.JalsaBex.Addins.Common.Interfaces.IConfigurationProvider configurationProvider;
        private readonly PriraTix.JalsaBex.Addins.Common.Interfaces.ICurrentUserProvider currentUserProvider;
        private readonly PriraTix.JalsaBex.Addins.Common.Interfaces.IApiContextFactory apiContextFactory;

        protected ScheduleJobManagerBase(JalsaBexApiClient apiClient, SchedulerPathProvider schedulerPathProvider, SchedulerLogger schedulerLogger, 
            PriraTix.JalsaBex.Addins.Common.Interfaces.IConfigurationProvider configurationProvider,
            PriraTix.JalsaBex.Addins.Common.Interfaces.ICurrentUserProvider currentUserProvider,
            PriraTix.JalsaBex.Addins.Common.Interfaces.IApiContextFactory apiContextFactory)
        {
            this.apiClient = apiClient;
            this.schedulerPathProvider = schedulerPathProvider;
            this.schedulerLogger = schedulerLogger;
            this.configurationProvider = configurationProvider;
            this.currentUserProvider = currentUserProvider;
            this.apiContextFactory = apiContextFactory;

            // The user storage directory is created as the manager is built, so later code can
            // assume it exists.
            if (!Directory.Exists(schedulerPathProvider.UserStorageDirectory))
            {
                Directory.CreateDirectory(schedulerPathProvider.UserStorageDirectory);
            }
        }

        /// <summary>
        /// The order is required: the job has no TaskId until SaveJob returns, and the Windows task
        /// name and action arguments depend on it. The result is the text of the definition's first
        /// trigger. Any failure in either step is logged and rethrown as ScheduleException, with
        /// the original kept as the inner exception.
        /// </summary>
        public async Task<string> RegisterJobToServerAndWindowsTaskScheduler(IfcSchedulerJobBase job)
        {
            try
            {
                var savedJob = await SaveJob(job);
                job.TaskId = savedJob.Id;
                return RegisterJobToWindowsTaskScheduler(job);
            }
            catch (Exception e)
            {
                LogLine($"RegisterJobToServerAndWindowsTaskScheduler({job.Name}) Failed! \nException: {e}");
                throw new ScheduleException(Resources.ScheduleWindow_ErrorMessage_Unexpected_JobScheduleRegistering, e);
            }
        }

        /// <summary>
        /// The job is marked Active before the create request is built, and the call uses a project
        /// API context rather than a task-specific one.
        /// </summary>
        private async Task<AutomatedTask> SaveJob(IfcSchedulerJobBase job)
        {
            job.Status = StatusType.Active;
            return await apiClient.CreateAutomatedTask<AutomatedTask>(
                apiContextFactory.CreateProjectApiContext(),
                job.ToApiCreateAutomatedTask());
        }

        /// <summary>
        /// Contexts on API v1 are rejected outright. Otherwise the v2 publish task is fetched and
        /// mapped by the subclass. The environment id and the user id and email are then
        /// overwritten with this machine's active environment and current user, so those fields
        /// never come from the server record.
        /// </summary>
        public async Task<IfcSchedulerJobBase> GetJob(AutomatedTaskApiContext apiContext)
        {
            if (apiContext.SupportedApiVersion == ApiVersion.v1)
            {
                throw new NotSupportedException("This task uses a deprecated API. Please recreate it.");
            }

            var ts = await apiClient.GetPublishTask(apiContext);
            var job = MapWebApiAutomatedTaskV2(ts);

            job.JalsaBexEnvironmentId = configurationProvider.ActiveEnvironment.UniqueId;
            job.User.Id = currentUserProvider.CurrentUser.Id;
            job.User.Email = currentUserProvider.CurrentUser.Email;

            return job;
        }

        protected abstract IfcSchedulerJobBase MapWebApiAutomatedTaskV2(global::JalsaBex.Common.WebAPI.Models.Model.v2.PublishAutomatedTask automatedTask);

        /// <summary>
        /// A non-null result from parsing the common command-line options counts as an unattended
        /// run.
        /// </summary>
        public static bool IsUnattendedExecution()
        {
            return CommandLineParser.Default.ParseCommonOptions() != null;
        }

        public static CommonCommandLineOptions GetCommonCommandLineOptions()
        {
            return CommandLineParser.Default.ParseCommonOptions();
        }

        /// <summary>
        /// This executable is the action of every task registered here, so the tasks cannot run
        /// without it.
        /// </summary>
        public bool JalsaBexPublishSchedulerExists()
        {
            return File.Exists(schedulerPathProvider.PublishSchedulerExePath);
        }

        /// <summary>
        /// The existing task is found by its name, which is the TaskId as a string. If no task
        /// matches, nothing changes. The user name is stored on the job first, so the rebuilt
        /// action arguments carry it. The definition is then edited in place and registered again
        /// under the same name, which replaces the stored task.
        /// </summary>
        public void UpdateWindowsTaskSchedulerJob(IfcSchedulerJobBase job, string userName)
        {
            using (TaskService taskService = new TaskService())
            {
                var jalsaBexFolder = taskService.GetFolder("JalsaBex");

                var task = jalsaBexFolder.Tasks.FirstOrDefault(t => t.Name == job.TaskId.ToString());

                if (task != null)
                {
                    job.User.UserName = userName;
                    
                    UpdateTaskSchedulerDefinitionFromSchedulerJob(job, task.Definition); //update the TaskDefinition properties

                    task.Folder.RegisterTaskDefinition(job.TaskId.ToString(), task.Definition); //save the TaskDefinition properties

                }

            }
        }

        /// <summary>
        /// Builds a fresh definition, creates the "JalsaBex" folder when GetFolder finds none, and
        /// registers the task under the TaskId string.
        /// </summary>
        private string RegisterJobToWindowsTaskScheduler(IfcSchedulerJobBase job)
        {
            string triggerDescription;
            using (TaskService taskService = new TaskService())
            {
                TaskDefinition taskDefinitionBase = taskService.NewTask();

                triggerDescription = UpdateTaskSchedulerDefinitionFromSchedulerJob(job, taskDefinitionBase);

                var jalsaBexFolder = taskService.GetFolder("JalsaBex") ?? taskService.RootFolder.CreateFolder("JalsaBex");

                jalsaBexFolder.RegisterTaskDefinition($"{job.TaskId}", taskDefinitionBase);
                LogLine($"Job Registration done! {job.TaskId}");
                job.Status = StatusType.Active;
                
            }
            return triggerDescription;


        }
        /// <summary>
        /// All four steps edit the same definition. Because the trigger step adds a trigger
        /// whenever none exist, First has a trigger to describe.
        /// </summary>
        private string UpdateTaskSchedulerDefinitionFromSchedulerJob(IfcSchedulerJobBase job, TaskDefinition taskDefinition)
        {
            UpdateTaskDefinitionBasicProperties(job, taskDefinition);
            ConfigureTaskDefinitionSettings(taskDefinition);
            ConfigureTaskDefinitionTrigger(job, taskDefinition);
            ConfigureTaskDefinitionAction(job, taskDefinition);

            return taskDefinition.Triggers.First().ToString();
        }

        private void UpdateTaskDefinitionBasicProperties(IfcSchedulerJobBase job, TaskDefinition taskDefinition)
        {
            // The run level is raised to Highest only when the current user is an administrator.
            // Otherwise the definition keeps its default run level.
            if (IsUserAdministrator())
            {
                taskDefinition.Principal.RunLevel = TaskRunLevel.Highest;
                LogLine("User is Administrator");
            }
            taskDefinition.RegistrationInfo.Description = "Task name: " + job.Name;
        }

        /// <summary>
        /// These settings let the task run on battery without being stopped, require a network,
        /// start late if a run was missed, and wake the machine. A failed run restarts up to 3
        /// times, one hour apart. A new instance stops any instance still running.
        /// </summary>
        private static void ConfigureTaskDefinitionSettings(TaskDefinition taskDefinition)
        {
            taskDefinition.Settings.DisallowStartIfOnBatteries = false; 
            taskDefinition.Settings.StopIfGoingOnBatteries = false;
            taskDefinition.Settings.RunOnlyIfNetworkAvailable = true;
            taskDefinition.Settings.StartWhenAvailable = true;
            taskDefinition.Settings.IdleSettings.StopOnIdleEnd = false;
            taskDefinition.Settings.WakeToRun = true;
            taskDefinition.Settings.RestartCount = 3;
            taskDefinition.Settings.RestartInterval = TimeSpan.FromHours(1);
            taskDefinition.Settings.MultipleInstances = TaskInstancesPolicy.StopExisting;
        }

        /// <summary>
        /// A trigger is added only when the definition has none. New definitions therefore get the
        /// job's trigger, while an update through UpdateWindowsTaskSchedulerJob keeps the trigger
        /// the task already has.
        /// </summary>
        private static void ConfigureTaskDefinitionTrigger(IfcSchedulerJobBase job, TaskDefinition taskDefinition)
        {
            if (taskDefinition.Triggers.Count == 0)
            {
                var trigger = job.MapToWindowsSchedulerTrigger();
                taskDefinition.Triggers.Add(trigger);
            }
        }

        /// <summary>
        /// Clearing before adding leaves exactly one action, so an update replaces the old command
        /// line instead of appending a second one.
        /// </summary>
        private void ConfigureTaskDefinitionAction(IfcSchedulerJobBase job, TaskDefinition taskDefinition)
        {
            var arguments = new SchedulerCommandLineOptions
            {
                TaskId = job.TaskId,
                TaskName = job.Name,
                ExecutablePath = job.ActionApplicationAbsoluteExePath,
                EnvironmentId = job.JalsaBexEnvironmentId,
                HubKey = job.HubKey,
                ProjectId = job.ProjectId,
                UserName = job.User.UserName
            };

            taskDefinition.Actions.Clear();
            taskDefinition.Actions.Add(
                new ExecAction(schedulerPathProvider.PublishSchedulerExePath, CommandLineParser.Default.BuildCommandLineArguments(arguments)));

        }

        /// <summary>
        /// Removes only the local Windows task; the server is not contacted.
        /// </summary>
        public void CleanupDeletedJob(int jobId)
        {
            DeleteJobFromWindowsTaskScheduler(jobId);

            string message = $"Job with Id {jobId} was unregistered because it's deleted in the database.";
            LogLine(message);
        }

        /// <summary>
        /// If the "JalsaBex" folder is missing, this does nothing. The task name is the job id
        /// string, matching how registration named it.
        /// </summary>
        private static void DeleteJobFromWindowsTaskScheduler(int jobId)
        {
            using (TaskService taskService = new TaskService())
            {
                var jalsaBexFolder = taskService.GetFolder("JalsaBex");

                jalsaBexFolder?.DeleteTask(jobId.ToString());
            }

        }

        /// <summary>
        /// The server record is deleted first, then the local task. On NotFoundException the local
        /// task is still removed before the exception is rethrown. For any other exception it is
        /// only logged and rethrown, so the local task stays.
        /// </summary>
        public async System.Threading.Tasks.Task DeleteJob(AutomatedTaskApiContext context)
        {
            try
            {
                await apiClient.DeleteTask(context);

                DeleteJobFromWindowsTaskScheduler(context.AutomatedTaskId);


                string message = $"Job Unregistered because PublishFromRevit feature flag is no longer enabled: {context.AutomatedTaskId}";
                LogLine(message);

            }
            catch (NotFoundException)
            {
                DeleteJobFromWindowsTaskScheduler(context.AutomatedTaskId);
                LogLine($"Job Unregistered not found exception thrown : {context.AutomatedTaskId}");
                throw;
            }
            catch (Exception e)
            {
                LogLine($"GetJob(...) Exception: {e}");
                throw;
            }
        }

        public void LogLine(string text)
        {
            schedulerLogger.LogLine(text);
        }

        /// <summary>
        /// Any failure while checking the role counts as not being an administrator, so the task
        /// keeps its default run level.
        /// </summary>
        private static bool IsUserAdministrator()
        {
            try
            {
                var identity = WindowsIdentity.GetCurrent();
                var principal = new WindowsPrincipal(identity);

                return principal.IsInRole(WindowsBuiltInRole.Administrator);
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
