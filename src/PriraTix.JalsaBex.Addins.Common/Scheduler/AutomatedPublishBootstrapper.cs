/*
 * Runs one scheduled publish job without user input and reports any failure back to the server as
 * a failed-task entry. StartAutomatedPublish starts ExecutePublishJob under a marquee progress
 * dialog, then asks the host add-in to shut down. ExecutePublishJob reads the common command-line
 * options, puts the stored scheduler credentials into the shared cache and hands the options to
 * the injected publisher. Any exception goes to HandlePublishError, which uploads the
 * dialog-handler log together with the error text, and the API client is disposed once the job or
 * its error report has finished.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using PriraTix.JalsaBex.Addins.Common.Authentication;
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.Models.Schedule;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.PresentationUtils;
using PriraTix.JalsaBex.Addins.Common.Providers;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using PriraTix.JalsaBex.Addins.Common.Properties;
using JalsaBex.Common.WebAPI.Models.Model.v2;

namespace PriraTix.JalsaBex.Addins.Common.Scheduler
{
    public class AutomatedPublishBootstrapper
    {
        private readonly AddinReferenceBase addinReference;
        private readonly ISchedulePublisher schedulePublisher;
        private readonly JalsaBexApiClient apiClient;
        private readonly ScheduleJobManagerBase jobManager;
        private readonly IApiContextFactory apiContextFactory;
        private readonly ICurrentUserProvider currentUserProvider;
        private readonly IConfigurationProvider configurationProvider;
        private readonly OauthCredentialCache credentialCache;
        private readonly SchedulerLogger logger;

        public AutomatedPublishBootstrapper(
            AddinReferenceBase addinReference,
            ISchedulePublisher schedulePublisher,
            JalsaBexApiClient apiClient,
            ScheduleJobManagerBase jobManager,
            IApiContextFactory apiContextFactory,
            ICurrentUserProvider currentUserProvider,
            IConfigurationProvider configurationProvider,
            OauthCredentialCache credentialCache,
            SchedulerLogger logger)
        {
            this.addinReference = addinReference;
            this.schedulePublisher = schedulePublisher;
            this.apiClient = apiClient;
            this.jobManager = jobManager;
            this.apiContextFactory = apiContextFactory;
            this.currentUserProvider = currentUserProvider;
            this.configurationProvider = configurationProvider;
            this.credentialCache = credentialCache;
            this.logger = logger;
        }

        public void StartAutomatedPublish()
        {
            // ExecutePublishJob() is called here as an argument, so the job is already running
            // when the dialog receives its task.
            ProgressDialogWrapper.ShowProgressDialog(new ProgressViewModel()
            {
                IsMarquee = true,
                Title = Resources.AutomatedPublish_Progress_Title,
                CurrentStep = Resources.AutomatedPublish_Progress_Step_UploadingToJalsaBex
            }, ExecutePublishJob());

            // Reached after the dialog call returns, whether the job succeeded or failed.
            addinReference.ShutdownApplicationGracefully();
        }

        private async Task ExecutePublishJob()
        {
            CommonCommandLineOptions options = CommandLineParser.Default.ParseCommonOptions();

            // Without options there is no task id to report against, so the failure is only
            // written to the local job log and nothing is sent to the server.
            if (options == null)
            {
                jobManager.LogLine("PublishJob() Error: some command line options are missing.");
                return;
            }

            try
            {
                // Credentials must be in the cache before RunJob starts; a missing password throws
                // here and takes the catch path below.
                ConfigureOAuthAccessToken();

                await this.schedulePublisher.RunJob(options);
            }
            catch (Exception e)
            {
                await HandlePublishError(options.TaskId, e);
            }
            finally
            {
                // Runs only after the awaited error report in the catch block completes, so the
                // client is still usable while the failure is uploaded.
                apiClient.Dispose();
            }
        }

        private void ConfigureOAuthAccessToken()
        {
            UserApiModel user = currentUserProvider.GetCurrentUserModel();
            // A blank username falls back to the numeric user id as text, e.g. Id 42 gives the key
            // "42", which must match the key the credentials were stored under.
            string username = string.IsNullOrWhiteSpace(user.Username) ? user.Id.ToString() : user.Username;
            var credentials = CredentialStorage.GetStoredCredentials(CredentialCategory.PublishScheduler, configurationProvider.ActiveEnvironment.UniqueId, username);
            if (string.IsNullOrEmpty(credentials?.Password))
            {
                throw new ScheduleExecutionFailureException("Failed to load the user configuration needed for executing the publish task.");
            }
            credentialCache.Set(credentials);
        }

        private async Task HandlePublishError(int jobId, Exception exception)
        {
            string exceptionMessage;
            // ScheduleExecutionFailureException derives directly from Exception, so it falls to
            // the else branch and is reported with its full text, including the stack trace.
            if (exception is PublishSchedulerException publishException)
            {
                // Don't show debug log for known exceptions that can be resolved by the user.
                exceptionMessage = $"Error: {publishException.Message}";
            }
            else
            {
                exceptionMessage = $"{Resources.Error_Publish_Ifc_UploadFailed} {exception}";
            }

            try
            {
                // The log is read and deleted before the upload, so a failed upload below does not
                // restore it.
                var logViewerText = logger.ReadDialogHandlerLogFile();
                logger.DeleteDialogHandlerLogFile();

                var errorMessage = new StringBuilder(logViewerText);
                // The "s" format writes a sortable local timestamp in the form
                // yyyy-MM-ddTHH:mm:ss, on a line after the log text.
                errorMessage.AppendLine($"{DateTime.Now:s} >> Exception: {exceptionMessage}");
                await PublishFailedTask(jobId, errorMessage.ToString());
            }
            catch (Exception)
            {
                // If this fails too, don't know what else to do
            }
        }

        private async Task PublishFailedTask(int jobId, string errorMessage)
        {
            // The task id serves both for the request context and, as text, for the history
            // entry's Guid.
            await apiClient.PublishFailedTask(
                apiContextFactory.CreateAutomatedTaskContext(jobId),
                new AutomatedTaskHistoryData
                {
                    Guid = jobId.ToString(),
                    Message = errorMessage
                });
        }
    }
}
