/*
 * Publish dialog view model that joins the shared publish flow to its Navisworks parts. It creates
 * the Navisworks IFC master view model, adds a summary child that watches it, opens a modal
 * schedule window for deferred publishing, and publishes right away through an IBatchPublisher.
 * Publish builds a disposable context, asks the master for its publishable items, sends them as
 * one batch request, and turns the failures into a single AggregateException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Views;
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

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.ViewModels
{
    public class NavisworksPublishViewModel : PublishViewModelBase
    {
        /// <summary>
        /// Kept only to hand to NavisworksScheduleViewModel, together with credentialCache.
        /// </summary>
        private readonly IConfigurationProvider configurationProvider;
        /// <summary>
        /// Passed to the master view model when the base asks for it through
        /// CreatePublishIfcViewModel.
        /// </summary>
        private readonly IPublishIfcSourceModelsProvider sourceModelsProvider;
        private readonly OauthCredentialCache credentialCache;
        private readonly IBatchPublisher batchPublisher;

        /// <summary>
        /// Casts the base master view model; the cast holds because CreatePublishIfcViewModel below
        /// returns that type.
        /// </summary>
        public new NavisworksPublishIfcMasterViewModel PublishIfcViewModel => (NavisworksPublishIfcMasterViewModel)base.PublishIfcViewModel;

        private NavisworksPublishSummaryViewModel publishSummaryViewModel;
        public NavisworksPublishSummaryViewModel PublishSummaryViewModel
        {
            get => publishSummaryViewModel;
            set
            {
                if (!Equals(value, publishSummaryViewModel))
                {
                    publishSummaryViewModel = value;
                    NotifyOfPropertyChange(nameof(PublishSummaryViewModel));
                }
            }
        }

        public NavisworksPublishViewModel(
            ICurrentUserProvider currentUserProvider,
            JalsaBexApiClient apiClient, IApiContextFactory apiContextFactory,
            IConfigurationProvider configurationProvider,
            AddinReferenceBase addinReference,
            IDialogService dialogService,
            IPublishIfcSourceModelsProvider sourceModelsProvider,
            ScheduleJobManagerBase scheduleJobManager,
            OauthCredentialCache credentialCache,
            ICurrentProjectAndHubContextProvider projectAndHubContextProvider, 
            IBatchPublisher batchPublisher)
            : base(currentUserProvider, apiClient, apiContextFactory, addinReference, dialogService,
                scheduleJobManager, projectAndHubContextProvider)
        {       
            this.configurationProvider = configurationProvider;
            this.sourceModelsProvider = sourceModelsProvider;
            this.credentialCache = credentialCache;
            this.batchPublisher = batchPublisher;
        }

        public override void InitializeChildren()
        {
            // Base initialization comes first because the summary constructor subscribes to
            // PublishIfcViewModel and to its ModelMappingViewModels, so both must already exist.
            base.InitializeChildren();

            // Futz around publishing summary view
            PublishSummaryViewModel = RegisterChildViewModel(new NavisworksPublishSummaryViewModel(PublishIfcViewModel));
        }

        public override void Schedule()
        {
            // Nothing opens when the base validation fails.
            if (ValidateCanScheduleAndWarn())
            {
                var scheduleViewModel = new NavisworksScheduleViewModel(CurrentUser, ProjectApiContext, ApiClient,
                    PublishIfcViewModel, configurationProvider, scheduleJobManager, credentialCache);

                DisplayModalView<NavisworksScheduleWindow>(scheduleViewModel);
                // DialogResult changes only when the schedule window reports success; a cancelled
                // or failed schedule leaves it as it was.
                if (scheduleViewModel.ScheduleSuccessful)
                {
                    DialogResult = false;
                }
            }
        }

        public override async Task<List<IfcPublishResult>> Publish()
        {
            OnPublishStarted(EventArgs.Empty);

            List<IfcPublishResult> exportResults;
            
            // The context is disposed after the batch and the error check, including when
            // HandleIfcExportErrors throws.
            using (var context = CreatePublishContext())
            {
                var items = PublishIfcViewModel.GetPublishableItems(context);

                var request = new BatchPublishRequest(context, items);

                exportResults = await batchPublisher.Publish(request);

                // An exception thrown here skips OnPublishCompleted, so on failure listeners see a
                // start with no completion.
                HandleIfcExportErrors(exportResults);
            }

            OnPublishCompleted(EventArgs.Empty);
            return exportResults;
        }

        private static void HandleIfcExportErrors(List<IfcPublishResult> exportResults)
        {
            var errorText = new StringBuilder();
            // CollectIfcExportExceptions returns the failures and fills errorText; the trimmed
            // text becomes the aggregate's message.
            var errors = CollectIfcExportExceptions(exportResults, errorText);

            if (errors.Any())
            {
                throw new AggregateException(errorText.ToString().Trim(), errors);
            }
        }

        protected override PublishIfcMasterViewModelBase CreatePublishIfcViewModel(
            JalsaBexApiClient apiClient, ProjectApiContext apiContext)
        {
            // Builds the Navisworks master from the base's current client and project context,
            // plus the source-model and project/hub providers.
            return new NavisworksPublishIfcMasterViewModel(base.ApiClient, base.ProjectApiContext,
                sourceModelsProvider, projectAndHubContextProvider);
        }
    }
}
