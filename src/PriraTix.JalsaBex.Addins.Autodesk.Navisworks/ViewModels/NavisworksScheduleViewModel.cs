/*
 * Turns the current publish setup into a NavisworksSchedulerJob. The base builds the common job
 * fields, each model mapping becomes one source-model configuration, and the document path is the
 * file of the active Navisworks document.
 */
using System.Linq;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Models.Scheduling;
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.Models.Schedule;
using PriraTix.JalsaBex.Addins.Common.Providers;
using PriraTix.JalsaBex.Addins.Common.Scheduler;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Common.Utils;
using PriraTix.JalsaBex.Addins.Common.ViewModels.Scheduling;
using Newtonsoft.Json;
using Application = Autodesk.Navisworks.Api.Application;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.ViewModels
{
    public class NavisworksScheduleViewModel : ScheduleViewModelBase
    {
        private readonly NavisworksPublishIfcMasterViewModel publishIfcViewModel;

        public NavisworksScheduleViewModel(UserApiModel currentUser, ProjectApiContext projectApiContext, JalsaBexApiClient apiClient,
            NavisworksPublishIfcMasterViewModel publishIfcViewModel,
            IConfigurationProvider configurationProvider, ScheduleJobManagerBase scheduleJobManager,
            OauthCredentialCache credentialCache) : 
            base(configurationProvider.ActiveEnvironment.UniqueId, currentUser, projectApiContext, apiClient,
                scheduleJobManager, credentialCache)
        {
            this.publishIfcViewModel = publishIfcViewModel;
        }

        protected override IfcSchedulerJobBase BuildSchedulerJobModel()
        {
            // The generic builder creates the job and fills its shared fields; the IFC export
            // setting below is serialized from an empty object, which gives the JSON text {}.
            var job = BuildSchedulerJobModelGeneric<NavisworksSchedulerJob>();

            // One configuration per mapping, in collection order, converted by the base's
            // CreateModelPublishConfigurationFromViewModel.
            job.SourceModels = publishIfcViewModel.ModelMappingViewModels
                .Select(CreateModelPublishConfigurationFromViewModel)
                .ToList();

            // Non-applicable settings
            job.IfcExportConfigurationJson = JsonConvert.SerializeObject(new object());

            return job;
        }
        
        protected override string GetDocumentFilePath()
        {
            // Reads the file name of the document that is active in Navisworks when the job is
            // built.
            return Application.ActiveDocument.FileName;
        }
    }
}
