/*
 * Runs scheduled publishing for Navisworks. It passes its services to SchedulePublisherBase, names
 * the feature flag for this publisher, and supplies the one Navisworks-specific step, which is
 * loading a job's document into the host.
 */
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.Providers;
using PriraTix.JalsaBex.Addins.Common.Scheduler;
using PriraTix.JalsaBex.Addins.Common.Services;
using Application = Autodesk.Navisworks.Api.Application;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Scheduling
{
    public class NavisworksSchedulePublisher : SchedulePublisherBase
    {
        protected override string FeatureFlagName => "ShowPublishNavisworks";

        public NavisworksSchedulePublisher(
            ICurrentProjectAndHubContextProvider currentProjectAndHubProvider, IFeatureFlagsCache featureFlagsCache,
            JalsaBexApiClient apiClient, ScheduleJobManagerBase jobManager,
            IPublishIfcSourceModelsProvider sourceModelsProvider, IApiContextFactory apiContextFactory,
            OauthCredentialCache credentialCache, IConfigurationProvider configurationProvider,
            SchedulerLogger logger) : base(
            apiClient, currentProjectAndHubProvider, featureFlagsCache, jobManager, sourceModelsProvider,
            apiContextFactory, credentialCache, configurationProvider, logger)
        {
        }
        
        protected override void OpenDocument(IfcSchedulerJobBase job)
        {
            // Loads the file path stored in the job into the Navisworks main document through the
            // host API, so the file must be reachable at that path when the job runs.
            Application.MainDocument.OpenFile(job.DocumentFilePath);
        }
    }
}
