/*
 * Drives the Revit publish window, which can publish sheets, publish IFC models, or schedule both
 * for later. InitializeChildren creates the sheets and summary child view models, and the IFC
 * child comes from the CreatePublishIfcViewModel factory. Publish runs in a fixed order. It first
 * prints sheets and exports IFC files locally, then publishes the sheets and their file-set links,
 * then uploads the IFC files. Finally ManagePublishError gathers every failure into one
 * AggregateException. All of these steps share a single publish context. Schedule instead hands
 * the same child view models to a scheduling dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Autodesk.Revit.UI;
using PriraTix.JalsaBex.Addins.Autodesk.Revit.Exceptions;
using PriraTix.JalsaBex.Addins.Autodesk.Revit.Models;
using PriraTix.JalsaBex.Addins.Autodesk.Revit.ViewModels.Schedule;
using PriraTix.JalsaBex.Addins.Autodesk.Revit.Views;
using PriraTix.JalsaBex.Addins.Common.Exceptions;
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.Models.Publishing;
using PriraTix.JalsaBex.Addins.Common.Providers;
using PriraTix.JalsaBex.Addins.Common.Publishing;
using PriraTix.JalsaBex.Addins.Common.Scheduler;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Common.Utils;
using PriraTix.JalsaBex.Addins.Common.ViewModels.Publishing;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.ViewModels
{
    public class RevitPublishViewModel : PublishViewModelBase
    {
        private readonly UIDocument uiDocument;
        private readonly UIApplication uiApplication;
        private readonly IPublishIfcSourceModelsProvider sourceModelsProvider;
        private readonly OauthCredentialCache credentialCache;
        private readonly IfcUploader ifcUploader;
        private readonly IConfigurationProvider configurationProvider;
        private PublishSheetsViewModel publishSheetsViewModel;
        private PublishSummaryViewModel summaryViewModel;

        public PublishSheetsViewModel PublishSheetsViewModel
        {
            get => publishSheetsViewModel;
            private set
            {
                // Skips the change notification when the same instance is assigned again.
                if (Equals(value, publishSheetsViewModel)) return;
                publishSheetsViewModel = value;
                NotifyOfPropertyChange(nameof(PublishSheetsViewModel));
            }
        }
        public PublishSummaryViewModel SummaryViewModel
        {
            get => summaryViewModel;
            private set
            {
                if (Equals(value, summaryViewModel)) return;
                summaryViewModel = value;
                NotifyOfPropertyChange(nameof(SummaryViewModel));
            }
        }

        /// <summary>
        /// Hides the base property; reads yield null when the base child is not the Revit type.
        /// </summary>
        public new RevitPublishIfcMasterViewModel PublishIfcViewModel => base.PublishIfcViewModel as RevitPublishIfcMasterViewModel;


        public RevitPublishViewModel(ICurrentUserProvider currentUserProvider,
            IConfigurationProvider configurationProvider,
            JalsaBexApiClient apiClient,
            IApiContextFactory apiContextFactory,
            UIApplication uiApplication,
            AddinReferenceBase addinReference,
            IDialogService dialogService,
            IPublishIfcSourceModelsProvider sourceModelsProvider,
            ScheduleJobManagerBase scheduleJobManager,
            OauthCredentialCache credentialCache,
            IfcUploader ifcUploader,
            ICurrentProjectAndHubContextProvider projectAndHubContextProvider)
            : base(currentUserProvider, apiClient, apiContextFactory, addinReference, dialogService, scheduleJobManager, projectAndHubContextProvider)
        {
            // Captured once at construction and shared with the sheets child and the schedule
            // dialog.
            this.uiDocument = uiApplication.ActiveUIDocument;
            this.uiApplication = uiApplication;
            this.sourceModelsProvider = sourceModelsProvider;
            this.credentialCache = credentialCache;
            this.ifcUploader = ifcUploader;
            this.configurationProvider = configurationProvider;
        }

        public override void InitializeChildren()
        {
            base.InitializeChildren();

            // The summary is built after the sheets child because it receives that instance, along
            // with the IFC child already available from the base.
            PublishSheetsViewModel = RegisterChildViewModel(new PublishSheetsViewModel(apiClient: ApiClient, apiContext: ProjectApiContext, uiDocument: uiDocument));
            SummaryViewModel = RegisterChildViewModel(new PublishSummaryViewModel(publishIfcViewModel: PublishIfcViewModel, publishSheetsViewModel: PublishSheetsViewModel));
        }

        /// <summary>
        /// Passes the Revit application and the upload services, which the base factory signature
        /// does not carry.
        /// </summary>
        protected override PublishIfcMasterViewModelBase CreatePublishIfcViewModel(JalsaBexApiClient apiClient, ProjectApiContext apiContext) => 
            new RevitPublishIfcMasterViewModel(apiClient, apiContext, uiApplication, sourceModelsProvider, ifcUploader, projectAndHubContextProvider);

        public override async Task<List<IfcPublishResult>> Publish()
        {
            OnPublishStarted(EventArgs.Empty);

            // Both flags are read once, so later changes to either child do not alter which steps
            // run.
            bool isIfcPublishActive = PublishIfcViewModel.CanPublish;
            bool isSheetsPublishActive = PublishSheetsViewModel.CanPublish;
            var printedSheetSets = new List<PrintedSheetInfo>();
            var publishedSheetIds = new List<int>();
            // Stays null, and is returned as null, when IFC publishing is not active.
            List<IfcPublishResult> ifcExportResults = null;

            // The context stays open until error handling has read its log path. If
            // ManagePublishError throws, OnPublishCompleted is never raised.
            using (var publishContext = CreatePublishContext())
            {
                if (isSheetsPublishActive)
                {
                    // Local printing and exporting happen before anything is sent, so uploads
                    // start only after all files exist.
                    printedSheetSets = PublishSheetsViewModel.ExportSheets(publishContext);
                }

                if (isIfcPublishActive)
                {
                    ifcExportResults = PublishIfcViewModel.ExportIfc(publishContext);
                }

                // Publish sheets and their file sets to JalsaBex
                if (isSheetsPublishActive && printedSheetSets.Count > 0)
                {
                    // Only sheet sets that printed without error are published, and their server
                    // IDs are collected for the file-set step.
                    foreach (var set in printedSheetSets.Where(ps => !ps.HasError))
                    {
                        var projectSheet = await PublishSheetsViewModel.Publish(set, publishContext);
                        publishedSheetIds.Add(projectSheet.Id);
                    }
                    // All collected sheet IDs are linked in one call, and only when the user chose
                    // at least one file set.
                    if (PublishSheetsViewModel.PublishSheetsSetup.SelectedFileSets.Any())
                    {
                        await PublishSheetsViewModel.PublishSheetFileSetAssociations(publishedSheetIds);
                    }
                }

                // Upload IFC files
                if (isIfcPublishActive)
                {
                    // The uploaded results replace the export results, so the returned list
                    // reflects the upload outcome.
                    ifcExportResults = await PublishIfcViewModel.UploadAllToJalsaBex(publishContext, ifcExportResults);
                }

                // Error management.
                ManagePublishError(publishContext, isSheetsPublishActive, ifcExportResults, printedSheetSets);
            }

            OnPublishCompleted(EventArgs.Empty);

            return ifcExportResults;
        }

        /// <summary>
        /// Builds one message and one exception list from three sources: IFC export results, sheets
        /// that failed to print, and printed sheets that contain rotated instances. Throws an
        /// AggregateException only when at least one exception was gathered.
        /// </summary>
        private void ManagePublishError(JalsaBexPublishContext context, bool isSheetsPublishActive, List<IfcPublishResult> ifcExportResults, List<PrintedSheetInfo> printedSheetSets)
        {
            var errMessageBuilder = new StringBuilder();
            var errList = new List<PublishExportException>();

            // Get IFC export exceptions
            errList.AddRange(CollectIfcExportExceptions(ifcExportResults, errMessageBuilder));

            // Handle sheet publishing errors if active
            if (isSheetsPublishActive)
            {
                // Get exceptions for sheets with printing errors
                if (printedSheetSets.Any(ps => ps.HasError))
                {
                    var sheetsWithPrintingErrors = printedSheetSets.Where(ps => ps.HasError).ToList();
                    // Each failed sheet becomes one exception named after the sheet's display
                    // name.
                    var publishSheetsException = sheetsWithPrintingErrors.Select(ps => new PublishExportException(ps.SheetViewModel.DisplayName, ps.Exception)).ToList();
                    errList.AddRange(publishSheetsException);

                    errMessageBuilder.AppendLine();
                    // Reports failures against the number of selected sheets, e.g. 2 failures out
                    // of 10 selected, followed by the failed sheet names one per line.
                    errMessageBuilder.AppendFormat(Resources.PublishSheetsViewModel_ErrorMessage_n_sheetsCouldNotBePrinted, publishSheetsException.Count, PublishSheetsViewModel.PublishSheetsSetup.SelectedSheets.Count);
                    errMessageBuilder.AppendLine();
                    errMessageBuilder.Append(string.Join(Environment.NewLine, sheetsWithPrintingErrors.Select(s => s.SheetViewModel.DisplayName)));
                }
            }

            // Get exceptions for sheets with instance rotation if present
            if (isSheetsPublishActive)
            {
                // Only sheets that printed without error are checked here, so a sheet with both
                // problems is counted once, under printing errors. Rotated-instance sheets were
                // still published, yet they are reported in the thrown exception.
                if (printedSheetSets.Any(ps => !ps.HasError && ps.HasInstanceRotation))
                {
                    var sheetsWithInstanceRotation = printedSheetSets.Where(ps => !ps.HasError && ps.HasInstanceRotation).ToList();
                    var publishSheetsException = sheetsWithInstanceRotation.Select(ps => new InstanceWithRotationException(ps.SheetViewModel.DisplayName)).ToList();
                    errList.AddRange(publishSheetsException);

                    errMessageBuilder.AppendLine();
                    errMessageBuilder.AppendFormat(Resources.PublishSheetsViewModel_ErrorMessage_n_sheetsContainsInstanceRotation, publishSheetsException.Count, PublishSheetsViewModel.PublishSheetsSetup.SelectedSheets.Count);
                    errMessageBuilder.AppendLine();
                    errMessageBuilder.Append(string.Join(Environment.NewLine, sheetsWithInstanceRotation.Select(s => s.SheetViewModel.DisplayName)));
                }
            }

            if (errList.Count > 0)
            {
                // The log file path is added last so the user can find the details.
                errMessageBuilder.Append($"{Environment.NewLine}Log: {context.LogFilePath}");
                // Trim drops the leading newline that AppendLine adds when the IFC part
                // contributed no text.
                throw new AggregateException(errMessageBuilder.ToString().Trim(), errList);
            }
        }

        /// <summary>
        /// Either module alone is enough for publishing to be possible.
        /// </summary>
        public override bool HasAtLeastOnePublishModuleActive() => 
            PublishIfcViewModel.CanPublish || 
            PublishSheetsViewModel.CanPublish;

        public override void Schedule()
        {
            // When validation fails, the method returns without showing the dialog.
            if (!ValidateCanScheduleAndWarn())
            {
                return;
            }

            // The dialog receives the live child view models, so it schedules whatever sheets and
            // IFC setup are currently selected.
            var viewModel = new RevitScheduleViewModel(uiDocument.Document,
                configurationProvider.ActiveEnvironment.UniqueId,
                CurrentUser,
                ProjectApiContext,
                ApiClient,
                SummaryViewModel,
                PublishIfcViewModel,
                PublishSheetsViewModel,
                addinReference,
                scheduleJobManager,
                credentialCache);

            DisplayModalView<RevitScheduleWindow>(viewModel);

            if (viewModel.ScheduleSuccessful)
            {
                // Set only after a successful schedule; a cancelled or failed schedule leaves
                // DialogResult unchanged.
                DialogResult = false;
            }
        }
    }

    /// <summary>
    /// Carries the updated sheets setup to event handlers; nothing in this file raises it.
    /// </summary>
    public class SheetsSetupUpdatedEventArgs : EventArgs
    {
        public PublishSheetsSetupModel UpdatedSetup { get; }

        public SheetsSetupUpdatedEventArgs(PublishSheetsSetupModel updatedSetup)
        {
            UpdatedSetup = updatedSetup;
        }
    }
}
