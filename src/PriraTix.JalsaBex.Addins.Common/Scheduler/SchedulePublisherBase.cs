/*
 * Runs one scheduled IFC publish for the task named on the command line. RunJob builds an API
 * context from the arguments, fetches the job through the job manager and validates it. Validation
 * sets the selected hub and project, stops early for deleted jobs or a disabled feature flag, and
 * marks the task as Processing on the server. The run then opens the document through the subclass
 * and turns each scheduled source model into a mapping view model on the container-resolved
 * publish view model. It publishes and reports completion, rewriting successful new-model
 * configurations so that later runs add versions to the models just created.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using PriraTix.JalsaBex.Addins.Common.Authentication;
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.Models.Publishing;
using PriraTix.JalsaBex.Addins.Common.Models.Schedule;
using PriraTix.JalsaBex.Addins.Common.Properties;
using PriraTix.JalsaBex.Addins.Common.Providers;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Common.Utils;
using PriraTix.JalsaBex.Addins.Common.ViewModels.Publishing;
using PriraTix.JalsaBex.Data.ExternalServiceObjects;
using JalsaBex.Common.WebAPI.Models.Model.v2;
using Unity;
using HubDetail = JalsaBex.Common.WebAPI.Models.Model.v3.HubDetail;
using ProjectSummary = PriraTix.JalsaBex.Data.ExternalServiceObjects.ProjectSummary;

namespace PriraTix.JalsaBex.Addins.Common.Scheduler
{
    /// <summary>
    /// Subclasses supply the feature flag name and OpenDocument, and can override two hooks that
    /// default to no-ops. The job manager, providers and credential cache are shared across one
    /// run.
    /// </summary>
    public abstract class SchedulePublisherBase : ISchedulePublisher
    {
        private readonly ICurrentProjectAndHubContextProvider currentProjectAndHubProvider;
        private readonly IFeatureFlagsCache featureFlags;
        private readonly ScheduleJobManagerBase jobManager;
        private readonly IPublishIfcSourceModelsProvider sourceModelsProvider;
        private readonly IApiContextFactory apiContextFactory;
        private readonly OauthCredentialCache credentialCache;
        private readonly IConfigurationProvider configurationProvider;
        private readonly SchedulerLogger logger;

        private readonly JalsaBexApiClient apiClient;

        /// <summary>
        /// Re-read after a feature flag reload on every run; if it is disabled, the server task is
        /// deleted and nothing is published.
        /// </summary>
        protected abstract string FeatureFlagName { get; }


        protected SchedulePublisherBase(JalsaBexApiClient apiClient, ICurrentProjectAndHubContextProvider currentProjectAndHubProvider,
            IFeatureFlagsCache featureFlagsCache, ScheduleJobManagerBase jobManager,
            IPublishIfcSourceModelsProvider sourceModelsProvider, IApiContextFactory apiContextFactory, OauthCredentialCache credentialCache,
            IConfigurationProvider configurationProvider, SchedulerLogger logger)
        {
            this.apiClient = apiClient;
            this.currentProjectAndHubProvider = currentProjectAndHubProvider;
            this.featureFlags = featureFlagsCache;
            this.jobManager = jobManager;
            this.sourceModelsProvider = sourceModelsProvider;
            this.configurationProvider = configurationProvider;
            this.apiContextFactory = apiContextFactory;
            this.credentialCache = credentialCache;
            this.logger = logger;
        }

        /// <summary>
        /// Public entry point; validation and publishing errors, including
        /// PublishSchedulerException, propagate to the caller.
        /// </summary>
        public async Task RunJob(CommonCommandLineOptions commandLineOptions)
        {
            var apiContext = GetApiContextFromCommandLineArguments(commandLineOptions);
            var job = await jobManager.GetJob(apiContext);
            await RunJob(job);
        }
 

        /// <summary>
        /// HubKey takes precedence over HubId, and both paths require ProjectId. For example, HubId
        /// 7 without ProjectId throws ArgumentException. With neither hub value, only TaskId is
        /// used.
        /// </summary>
        private static AutomatedTaskApiContext GetApiContextFromCommandLineArguments(CommonCommandLineOptions arguments)
        {
            if (arguments.HubKey != null)
            {
                var hubKey = arguments.HubKey;
                if (!arguments.ProjectId.HasValue)
                {
                    throw new ArgumentException("ProjectId must be provided");
                }
                // GetValueOrDefault cannot fall back to 0 here because HasValue was checked just
                // above.
                return new AutomatedTaskApiContext(hubKey, arguments.ProjectId.GetValueOrDefault(), arguments.TaskId);
            }

            if (arguments.HubId.HasValue)
            {
                var hubId = arguments.HubId.Value;
                if (!arguments.ProjectId.HasValue)
                {
                    throw new ArgumentException("ProjectId must be provided");
                }
                return AutomatedTaskApiContext.CreateForV2(hubId, arguments.ProjectId.GetValueOrDefault(), arguments.TaskId);
            }
            // fall back to V1 as default
            return AutomatedTaskApiContext.CreateForV1(arguments.TaskId);
        }

        /// <summary>
        /// Order matters: validation first, so a skipped job never opens a document, then view
        /// model mapping, subclass modules, publishing and completion.
        /// </summary>
        private async Task RunJob(IfcSchedulerJobBase job)
        {
            var readyToRun = await PrepareJobExecutionAndPerformValidations(job);
            if (!readyToRun)
            {
                return;
            }
            OpenDocument(job);

            var publishViewModel = IocContainer.Instance.Resolve<PublishViewModelBase>();
            publishViewModel.InitializeChildren();
            var mainPublishIfcViewModel = publishViewModel.PublishIfcViewModel;
            // Ensure view model is populated before publishing
            await ConfigureIfcPublishingViewModel(job, mainPublishIfcViewModel);

            ConfigureAdditionalPublishModules(job, publishViewModel);
            
            // Per-model failures come back as results with HasError rather than as exceptions;
            // CompletePublishProcess filters on that flag.
            var publishResults = await publishViewModel.Publish();
            await CompletePublishProcess(job, publishResults);
        }
         
        /// <summary>
        /// Returns false for deleted or flag-disabled jobs, which ends the run without a completion
        /// call. Throws for a null job or a missing local file.
        /// </summary>
        private async Task<bool> PrepareJobExecutionAndPerformValidations(IfcSchedulerJobBase job)
        {
            if(job == null)
            {
                jobManager.LogLine(PriraTix.JalsaBex.Addins.Common.Properties.Resources.ScheduleWindow_ErrorMessage_Unexpected_PublishSchedulerRetreiveJob);
                // The null-coalesce keeps the exception message non-null even if the resource
                // string is missing.
                throw new PublishSchedulerException(PriraTix.JalsaBex.Addins.Common.Properties.Resources.ScheduleWindow_ErrorMessage_Unexpected_PublishSchedulerRetreiveJob ?? "");
            }
            
            // Safeguard: this should not execute because the task should've been deleted actually, but who knows...
            if (job.IsDeleted)
            {
                // Returns before any server status change, so StartPublishTask is not called for a
                // deleted job.
                jobManager.CleanupDeletedJob(job.TaskId);
                return false;
            }

            // Set the selected hub by the task
            currentProjectAndHubProvider.SetSelectedHub(new HubDetail { Id = job.HubKey });
            currentProjectAndHubProvider.SetSelectedProject(new ProjectSummary { Id = job.ProjectId });

 
            // Check if Basic IFC publish us still(!) enabled.
            await featureFlags.Reload();
            // One context serves both the delete on a disabled flag and the StartPublishTask call
            // below.
            var apiContext = apiContextFactory.CreateAutomatedTaskContext(job.TaskId);
            if (!featureFlags.IsFeatureEnabled(FeatureFlagName))
            {
                await jobManager.DeleteJob(apiContext);
                return false;
            }

            // Check if local file still exists
            if (!File.Exists(job.DocumentFilePath))
            {
                // Thrown before StartPublishTask, so a missing file leaves the task status
                // unchanged.
                throw new PublishSchedulerException("Local model document not found: " + job.DocumentFilePath);
            }

            // The following call sets the task status to "Processing"
            await apiClient.StartPublishTask(apiContext);

            // True means the server task is now Processing and the caller must go on to publish
            // and complete it.
            return true;
        }
         

        protected abstract void OpenDocument(IfcSchedulerJobBase job);

        /// <summary>
        /// Runs after a mapping view model is fully populated from the job and before its required
        /// info is checked, so its changes are validated too.
        /// </summary>
        protected virtual void CustomizeIfcMappingViewModel(PublishIfcModelMappingViewModelBase mappingViewModel, IfcSchedulerJobBase job, SchedulingModelPublishConfiguration schedulingModel) { }

        /// <summary>
        /// Called after IFC mapping and just before Publish, letting subclasses attach further
        /// publish modules.
        /// </summary>
        protected virtual void ConfigureAdditionalPublishModules(IfcSchedulerJobBase job, PublishViewModelBase publishViewModel) { }

        /// <summary>
        /// Maps the data from the job retreived from the database to mapping view models
        /// </summary>
        private async Task ConfigureIfcPublishingViewModel(IfcSchedulerJobBase job, PublishIfcMasterViewModelBase masterViewModel)
        {
            // Fetched once and shared by every source model in the loop below.
            var allSourceModels = sourceModelsProvider.GetAllSourceModels();

            foreach (var schedulingSourceModel in job.SourceModels)
            {
                var mappingViewModel = await MapSchedulerConfigToIfcConfigViewModel(schedulingSourceModel, masterViewModel, allSourceModels);
                if (mappingViewModel != null)
                {
                    CustomizeIfcMappingViewModel(mappingViewModel, job, schedulingSourceModel);
                    // The first non-null WillNotPublishIfcReason is logged and thrown, which
                    // aborts the whole run before anything is published.
                    EnsureMappingViewModelHasRequiredInfo(mappingViewModel);
                }
            }
        }

        /// <summary>
        /// Matches the job entry to a source model by virtual path and throws if none matches. It
        /// creates a mapping view model with an empty discipline list, adds it to the master list
        /// and then applies either existing-model or new-model settings.
        /// </summary>
        private static async Task<PublishIfcModelMappingViewModelBase> MapSchedulerConfigToIfcConfigViewModel(
            SchedulingModelPublishConfiguration schedulingModel,
            PublishIfcMasterViewModelBase publishIfcViewModel,
            IReadOnlyCollection<PublishIfcSourceModel> allSourceModels)
        {
            var sourceModel = allSourceModels.FirstOrDefault(sm => sm.VirtualPath == schedulingModel.SourceModelPath);
            if (sourceModel == null)
            {
                throw new PublishSchedulerException("Could not find the source model for virtual path: " + schedulingModel.SourceModelPath);
            }
            var sourceModelInitData = new PublishIfcDetailInitializationData
            {
                SourceModel = sourceModel,
                ProjectDisciplines = new System.Collections.ObjectModel.ReadOnlyObservableCollection<ProjectIssueDiscipline>(new System.Collections.ObjectModel.ObservableCollection<ProjectIssueDiscipline>()),
            };
            var mappingViewModel = publishIfcViewModel.CreateIfcModelMappingViewModel(sourceModelInitData);
            publishIfcViewModel.ModelMappingViewModels.Add(mappingViewModel);

            // This mutates the job's own configuration. A requested revision whose parent no
            // longer exists becomes a new model, taking the view model's current default
            // disciplines and folder. CompletePublishProcess then sees AddAsRevision false and can
            // point the entry at the newly created model.
            if (schedulingModel.AddAsRevision && !await mappingViewModel.ExistsParentModel(schedulingModel.Parent3DModelId))
            {
                // Deleted parent models are no longer accessible
                schedulingModel.AddAsRevision = false;
                schedulingModel.NewModelDisciplineIds = mappingViewModel.SelectedDisciplines.Select(d => d.Id).ToList();
                schedulingModel.NewModelFolderId = mappingViewModel.SelectedModelsFolder?.Id;
            }

            mappingViewModel.ModelFileName = schedulingModel.TargetModelName;
            // The upload mode follows the flag after the fallback above, so a deleted parent
            // yields NewModel.
            mappingViewModel.UploadMode = schedulingModel.AddAsRevision ? IfcUploadOption.ExistingModel :  IfcUploadOption.NewModel;

            if (schedulingModel.AddAsRevision)
            {
               // Only the Id is set; a null Parent3DModelId throws before anything is published.
               mappingViewModel.SelectedModelSummary = new Project3DModelSummaryExtended { 
                   Id = schedulingModel.Parent3DModelId ?? throw new PublishSchedulerException("Missing required data in the job configuration: Parent3DModelId")
               }; 
            }
            else
            {
                // Disciplines and folder are rebuilt as objects carrying only their Ids from the
                // stored configuration.
                mappingViewModel.SelectedDisciplines = new System.Collections.ObjectModel.ObservableCollection<ProjectIssueDiscipline>(schedulingModel.NewModelDisciplineIds.Select(id => new ProjectIssueDiscipline { Id = id }));;
                if (schedulingModel.NewModelFolderId != null)
                {
                    mappingViewModel.SelectedModelsFolder = new Project3DModelFolderSummary { Id = schedulingModel.NewModelFolderId.Value };
                }
            }

            return mappingViewModel;
        }

        private void EnsureMappingViewModelHasRequiredInfo(PublishIfcModelMappingViewModelBase mappingViewModel)
        {
            var setupUpdate = mappingViewModel.GetIfcSetupUpdatedEventArgs();
            if (setupUpdate.WillNotPublishIfcReason != null)
            {
                jobManager.LogLine(setupUpdate.WillNotPublishIfcReason);
                throw new PublishSchedulerException(setupUpdate.WillNotPublishIfcReason);
            }
        }
         

        /// <summary>
        /// Reports success to the server and keeps the stored configuration current. Entries that
        /// were published as new models are switched to revision mode, and the updated
        /// configuration is sent back only when it changed or was migrated from a legacy schema.
        /// </summary>
        private async Task CompletePublishProcess(IfcSchedulerJobBase schedulerJob, IReadOnlyCollection<IfcPublishResult> publishResults)
        {
            // Update the scheduler task to be re-published with an appended version if "Only add new versions" is switched on
            // and the task has now been published to any of the source models
            var remainingSourceModelsToPublish = schedulerJob.SourceModels.Where(sm => !sm.AddAsRevision);
            var hasUpdatedModelData = false;
            foreach (var modelConfig in remainingSourceModelsToPublish)
            {
                // The first error-free result with the same source model path wins. For example,
                // entry path A with a successful result whose ProjectModelId is 42 becomes
                // AddAsRevision true and Parent3DModelId 42, with disciplines and folder cleared.
                var result = publishResults.FirstOrDefault(r => !r.HasError && r.Item.IfcFileInfo.SourceModel.VirtualPath == modelConfig.SourceModelPath);
                if (result != null)
                {
                    hasUpdatedModelData = true;
                    modelConfig.AddAsRevision = true;
                    modelConfig.Parent3DModelId = result.ProjectModelId;
                    modelConfig.NewModelDisciplineIds = null;
                    modelConfig.NewModelFolderId = null;
                }
            }

            // GeneralConfig stays null in the request when nothing changed, so the server copy is
            // left as it was.
            var wasAutomatedTaskConfigurationUpdated = schedulerJob.WasSchemaMigrated || hasUpdatedModelData;

            // The dialog handler log is read and then deleted, so its text is reported once and
            // the next run starts without it.
            var dialogHandlerLogMessage = logger.ReadDialogHandlerLogFile();
            logger.DeleteDialogHandlerLogFile();

            var updateApiBody = new AutomatedTaskHistoryEntryWithUpdateInput
            {
                Guid = schedulerJob.TaskId.ToString(),
                Message = "Publish succeeded." + (!string.IsNullOrEmpty(dialogHandlerLogMessage) ? " " + dialogHandlerLogMessage : ""),
                GeneralConfig = wasAutomatedTaskConfigurationUpdated ? schedulerJob.ToApiCreateAutomatedTask().GeneralConfig : null
            };
            var apiContext = apiContextFactory.CreateAutomatedTaskContext(schedulerJob.TaskId);
            await apiClient.CompletePublishTask(apiContext, updateApiBody);

            // Runs only after the server completion call has returned.
            UpgradeWindowsSchedulerTaskIfRequired(schedulerJob);
        }

        private void UpgradeWindowsSchedulerTaskIfRequired(IfcSchedulerJobBase job)
        {
            // Parses this process's command line again instead of using the options given to
            // RunJob; a missing HubKey alone forces the update.
            var mustUpgradeToGlobalUsername = CommandLineParser.Default.ParseCommonOptions().HubKey == null;
            if (mustUpgradeToGlobalUsername || TaskMustBeUpgradedToGlobalUsername(credentialCache.Username))
            {
                jobManager.UpdateWindowsTaskSchedulerJob(job, credentialCache.Username);
            }
        }

        /// <summary>
        /// True only when the cached username is not blank and stored credentials exist for it
        /// under the PublishScheduler category in the active environment.
        /// </summary>
        private bool TaskMustBeUpgradedToGlobalUsername(string credentialUsername)
        {
            var oldLoginDetails = CredentialStorage.GetStoredCredentials(CredentialCategory.PublishScheduler, configurationProvider.ActiveEnvironment.UniqueId, credentialUsername);
            var loggedInWithNamedUser = !string.IsNullOrWhiteSpace(credentialUsername);
            var tokenRefreshFallbackAvailable = oldLoginDetails != null;
            return loggedInWithNamedUser && tokenRefreshFallbackAvailable;
        }

 
    }

    /// <summary>
    /// Thrown for failures that abort a run; the protected constructor supports binary
    /// serialization.
    /// </summary>
    [Serializable]
    public class PublishSchedulerException : Exception
    {
        public PublishSchedulerException(string message) : base(message)
        {

        }
        public PublishSchedulerException(string message, Exception inner) : base(message, inner)
        {

        }
        protected PublishSchedulerException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }
    }
}
