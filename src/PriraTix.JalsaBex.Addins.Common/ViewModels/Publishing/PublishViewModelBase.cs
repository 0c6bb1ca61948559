/*
 * Base for a publish dialog view model. It gathers the current user, the API client and the
 * project context at construction, and creates an IFC publishing child view model in
 * InitializeChildren. It gates the publish and schedule commands on validation, and it accepts a
 * publish by setting DialogResult to true. Subclasses implement Publish, Schedule and the child
 * factory. Shared helpers create a timestamped temporary output folder with a file logger, and
 * turn failed IFC export results into exceptions plus a summary message. InitializeChildren must
 * run before either command, because the checks read the child view model.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using PriraTix.ComponentModel.Annotations.Extensions;
using PriraTix.JalsaBex.Addins.Common.Exceptions;
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.Logging;
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.Models.Publishing;
using PriraTix.JalsaBex.Addins.Common.Properties;
using PriraTix.JalsaBex.Addins.Common.Scheduler;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Common.Utils;
using JetBrains.Annotations;
using Caliburn.Micro;
using AsyncAwaitBestPractices.MVVM;
using JalsaBex.Common.WebAPI.Models.Model.v2;
using JalsaBex.Common.WebAPI.Models.Model.v2.Enums;

namespace PriraTix.JalsaBex.Addins.Common.ViewModels.Publishing
{
    public abstract class PublishViewModelBase : ViewModel
    {
        #region Events
        public event EventHandler PublishStarted;
        public event EventHandler PublishCompleted;
        #endregion

        #region Fields
        protected readonly AddinReferenceBase addinReference;
        readonly IDialogService dialogService;
        protected readonly ScheduleJobManagerBase scheduleJobManager;
        protected ICurrentProjectAndHubContextProvider projectAndHubContextProvider;
        #endregion

        #region Properties
        protected UserApiModel CurrentUser { get; private set; }

        protected JalsaBexApiClient ApiClient { get; private set; }
        protected ProjectApiContext ProjectApiContext { get; private set; }

        public ICommand PublishCommand { get; }
        public ICommand ScheduleCommand { get; }

        PublishIfcMasterViewModelBase publishIfcViewModel;
        [CanBeNull]
        public PublishIfcMasterViewModelBase PublishIfcViewModel
        {
            get => publishIfcViewModel;
            private set
            {
                if (Equals(value, publishIfcViewModel)) return;
                publishIfcViewModel = value;
                NotifyOfPropertyChange(nameof(PublishIfcViewModel));
            }
        }
        #endregion

        /// <summary>
        /// Leaves every dependency, both commands and the API context unset; only the other
        /// constructor wires them.
        /// </summary>
        protected PublishViewModelBase()
        {
        }

        protected PublishViewModelBase(ICurrentUserProvider currentUserProvider,
            JalsaBexApiClient apiClient, IApiContextFactory apiContextFactory, AddinReferenceBase addinReference,
            IDialogService dialogService, ScheduleJobManagerBase scheduleJobManager, ICurrentProjectAndHubContextProvider projectAndHubContextProvider)
        {
            this.addinReference = addinReference;
            this.dialogService = dialogService;
            this.scheduleJobManager = scheduleJobManager;
            this.projectAndHubContextProvider = projectAndHubContextProvider;
            ApiClient = apiClient;

            CurrentUser = currentUserProvider.GetCurrentUserModel();

            ProjectApiContext = apiContextFactory.CreateProjectApiContext();

            // Both commands are disabled while IsLoading is true.
            PublishCommand = new RelayCommand(ExecutePublishCommand, obj => !IsLoading);
            ScheduleCommand = new RelayCommand(Schedule, obj => !IsLoading);
        }

        public override void InitializeChildren()
        {
            // The child is registered with this view model and then stored, which raises a
            // property change for PublishIfcViewModel.
            PublishIfcViewModel = this.RegisterChildViewModel(CreatePublishIfcViewModel(ApiClient, ProjectApiContext));
        }

        #region Implementation

        /// <summary>
        /// The flag is inverted at the end. isValid starts true and stays true on either warning
        /// path, and it is set false only when no problem is found, so the method returns true
        /// exactly when publishing may go on. For example, with no active module it shows the
        /// nothing-to-publish warning and returns false. Validation errors are checked only once a
        /// module is active.
        /// </summary>
        private bool ValidateCanPublishAndWarn()
        {
            bool isValid = true;
            if (!HasAtLeastOnePublishModuleActive())
            {
                dialogService.ShowModalMessage(new ShowMessageEventArgs(Resources.PublishWindow_ErrorTitle_NothingToPublish,
                Resources.PublishWindow_Title, MessageType.Warning, MessageButton.OK, 200)
                {
                    ContentMessage = Resources.PublishWindow_ErrorMessage_NothingToPublish
                });
            }
            else if (HasValidationErrors())
            {
                dialogService.ShowModalMessage(new ShowMessageEventArgs(Resources.ValidationErrorsFound,
                Resources.PublishWindow_Title, MessageType.Error, MessageButton.OK, 200)
                {
                    ContentMessage = Resources.PublishViewModelBase_ValidationErrorsFoundMessage
                });
            }
            else
            {
                isValid = false;
            }
            return !isValid;
        }

        private void ExecutePublishCommand()
        {
            if (ValidateCanPublishAndWarn())
            {
                DialogResult = true;
            }
        }

        protected virtual void OnPublishStarted(EventArgs e)
        {
            PublishStarted?.Invoke(this, e);
        }

        protected virtual void OnPublishCompleted(EventArgs e)
        {
            PublishCompleted?.Invoke(this, e);
        }

        public virtual bool HasAtLeastOnePublishModuleActive()
        {
            return PublishIfcViewModel.CanPublish;
        }

        protected virtual bool HasValidationErrors()
        {
            // No model mappings, or an invalid child, counts as having errors; otherwise any
            // single invalid mapping is an error. For example, two valid mappings and a valid
            // child give false.
            if (publishIfcViewModel.ModelMappingViewModels.Any()
                && publishIfcViewModel.IsValid)
            {
                return publishIfcViewModel.ModelMappingViewModels.Any(vm => !vm.IsValid);
            }
            return true;
        }

        protected abstract PublishIfcMasterViewModelBase CreatePublishIfcViewModel(
            JalsaBexApiClient apiClient, ProjectApiContext apiContext);

        #endregion

        #region Commands

        public abstract void Schedule();
        protected virtual bool ValidateCanScheduleAndWarn()
        {
            // Scheduling first runs the same publish checks and warnings, and then requires the
            // scheduler to exist. The missing-scheduler warning goes through OnShowMessage instead
            // of the dialog service.
            if (!ValidateCanPublishAndWarn())
            {
                return false;
            }

            if (!scheduleJobManager.JalsaBexPublishSchedulerExists())
            {
                OnShowMessage(new ShowMessageEventArgs(Resources.ScheduleWindow_ErrorMessage_PublisherNotFound,
                    Resources.ScheduleWindow_ErrorTitle_PublisherNotFound, MessageType.Warning, MessageButton.OK, 200));
                return false;
            }

            return true;
        }

        public abstract Task<List<IfcPublishResult>> Publish();

        protected static List<PublishExportException> CollectIfcExportExceptions(
            List<IfcPublishResult> exportResults, StringBuilder aggregatedMessageBuilder)
        {
            if (exportResults == null)
            {
                // Null results give an empty list and leave the message builder untouched.
                return [];
            }

            var exceptions = exportResults.Where(er => er.HasError).ToList();
            var result = new List<PublishExportException>();

            if (exceptions.Count > 0)
            {
                // Each failed result becomes one exception named by its IFC file name.
                var failedResults = exceptions.Select(er => new PublishExportException(er.Item.IfcFileInfo.IfcFileName, er.Exception)).ToList();
                result.AddRange(failedResults);
                // The failed count and the total count are passed as the first and second format
                // arguments of the resource text, for example 2 and 5. One failed file name per
                // line follows.
                aggregatedMessageBuilder.AppendFormat(Resources.PublishViewModel_ErrorMessage_n_ifcsCouldNotBeExported,
                    failedResults.Count, exportResults.Count);
                aggregatedMessageBuilder.Append(Environment.NewLine + string.Join(Environment.NewLine,
                    exceptions.Select(r => r.Item.IfcFileInfo.IfcFileName)));
            }

            return result;
        }

        #endregion

        protected JalsaBexPublishContext CreatePublishContext()
        {
            // prepare
            var currentDateTimeForPublish = DateTime.Now.ToString("yyyyMMdd_hhmmss");
            // The timestamp uses a 12-hour hour (hh) with no AM/PM marker, so this five-character
            // GUID prefix is what separates runs started in the same second or twelve hours apart.
            var currentPublishId = Guid.NewGuid().ToString()[..5];
            var outputDirectory = Path.Combine(Path.GetTempPath(),
                $"JalsaBex_PublishDir_{currentDateTimeForPublish}_{currentPublishId}");
            var logFilePath = Path.Combine(outputDirectory,
                $"JalsaBex_{addinReference.AddinType.GetDescriptionAttribute()}_PublishingLog_{currentDateTimeForPublish}_{currentPublishId}.txt");

            // The folder is created here, before the logger that writes inside it is handed out.
            Directory.CreateDirectory(outputDirectory);

            var publishContext = new JalsaBexPublishContext
            {
                OutputDirectory = outputDirectory,
                LogFilePath = logFilePath,
                Logger = new FileLogger(logFilePath)
            };

            return publishContext;
        }
    }
}
