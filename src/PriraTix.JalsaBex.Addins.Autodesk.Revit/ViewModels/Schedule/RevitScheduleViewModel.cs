/*
 * A Revit-specific schedule view model that turns the publishing setup into a RevitSchedulerJob.
 * BuildSchedulerJobModel starts from the generic base job and adds one source model configuration,
 * with its selected view's UniqueId, for each publishable IFC model mapping. It then adds the
 * selected sheets and the serialized IFC export configuration. GetDocumentFilePath returns the
 * document path, or for a cloud model the file in Revit's local collaboration cache.
 * BuildContentMessage adds a note when a recurring job would replace a file set version.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Autodesk.Revit.DB;
using PriraTix.JalsaBex.Addins.Autodesk.Revit.Models;
using PriraTix.JalsaBex.Addins.Autodesk.Revit.Scheduling;
using PriraTix.JalsaBex.Addins.Common;
using PriraTix.JalsaBex.Addins.Common.Exceptions;
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.Models.Schedule;
using PriraTix.JalsaBex.Addins.Common.Providers;
using PriraTix.JalsaBex.Addins.Common.Scheduler;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Common.Utils;
using PriraTix.JalsaBex.Addins.Common.ViewModels.Publishing;
using PriraTix.JalsaBex.Addins.Common.ViewModels.Scheduling;
using JalsaBex.Common.Guards;
using JalsaBex.Common.WebAPI.Models.Model.v2.Enums;
using Newtonsoft.Json;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.ViewModels.Schedule
{
    public class RevitScheduleViewModel : ScheduleViewModelBase
    {
        private readonly Document document;
        private readonly RevitPublishIfcMasterViewModel publishIfcViewModel;
        private readonly PublishSheetsViewModel publishSheetsViewModel;
        public PublishSummaryViewModel SummaryViewModel { get; }

        public RevitScheduleViewModel(Document document,
            string currentJalsaBexEnvironmentId,
            UserApiModel currentUser,
            ProjectApiContext projectApiContext,
            JalsaBexApiClient apiClient,
            PublishSummaryViewModel summaryViewModel,
            RevitPublishIfcMasterViewModel publishIfcMasterViewModel,
            PublishSheetsViewModel publishSheetsViewModel,
            AddinReferenceBase addinReference,
            ScheduleJobManagerBase scheduleJobManager,
            OauthCredentialCache credentialCache) : base(currentJalsaBexEnvironmentId,
            currentUser,
            projectApiContext,
            apiClient,
            scheduleJobManager,
            credentialCache)
        {
            SummaryViewModel = summaryViewModel;
            this.document = document;
            publishIfcViewModel = publishIfcMasterViewModel;
            this.publishSheetsViewModel = publishSheetsViewModel;
        }

        protected override string GetDocumentFilePath()
        {
            // Cloud models resolve to the local cache file, and a ScheduleException is thrown when
            // that file is absent.
            if (RevitUtils.GetIsModelInCloud(document))
            {
                return GetCloudModelLocalCachePath();
            }

            return document.PathName;
        }

        protected override IfcSchedulerJobBase BuildSchedulerJobModel()
        {
            RevitSchedulerJob job = base.BuildSchedulerJobModelGeneric<RevitSchedulerJob>();
            // Only mappings with CanPublish set are included. Cast throws InvalidCastException if
            // any of them is not a RevitPublishIfcModelMappingViewModel.
            foreach (RevitPublishIfcModelMappingViewModel mappingViewModel in publishIfcViewModel
                         .ModelMappingViewModels
                         .Where(mappingVm => mappingVm.CanPublish)
                         .Cast<RevitPublishIfcModelMappingViewModel>())
            {
                var modelPublishConfiguration = CreateModelPublishConfigurationFromViewModel(mappingViewModel);
                // The null-conditional chain leaves ViewUniqueId null when no view is selected.
                modelPublishConfiguration.ViewUniqueId = mappingViewModel?.SelectedView?.View?.UniqueId;
                job.SourceModels.Add(modelPublishConfiguration);
            }

            // Sheets are assigned first, then the IFC configuration. The IFC step checks
            // SourceModels, so it must run after the loop above has filled them.
            AssignPublishSheetsConfigurationToJob(job);
            AssignPublishIfcConfigurationToJob(job);

            return job;
        }
        
        protected override async  Task<string> BuildContentMessage(IfcSchedulerJobBase job)
        {
            StringBuilder contentBuilder = new StringBuilder(await base.BuildContentMessage(job));

            // The note is added only when at least one selected sheet's existing associations
            // match the current file sets and the job frequency is anything other than RunOnce.
            // Two blank lines separate it from the base content.
            if (SheetToPublishWillReplaceVersionOfFileSet() && PublishingJobFrequencyIsRecurring(job.Frequency))
            {
                contentBuilder.Append(Environment.NewLine);
                contentBuilder.Append(Environment.NewLine);
                contentBuilder.Append($"{Resources.ScheduleWindow_Message_PublishTaskWillReplaceFileSetVersion}");
            }

            return contentBuilder.ToString();
        }
        
        private void AssignPublishSheetsConfigurationToJob(RevitSchedulerJob job)
        {
            // When sheets cannot be published, ModelSheets is left as the base job set it.
            if (publishSheetsViewModel.CanPublish)
            {
                // Every selected sheet gets the same list of selected file set ids.
                job.ModelSheets = publishSheetsViewModel.PublishSheetsSetup.SelectedSheets
                    .Select(s => new global::JalsaBex.Common.WebAPI.Models.Model.v3.Project.Project2DSheetSummary
                    {
                        Name = s.DisplayName,
                        UniqueId = s.Sheet.UniqueId,
                        FileSets = publishSheetsViewModel.PublishSheetsSetup.SelectedFileSets.Select(fileSet => fileSet.Id).ToList()
                    })
                    .ToList();
            }
        }

        private bool SheetToPublishWillReplaceVersionOfFileSet()
        {
            return publishSheetsViewModel.PublishSheetsSetup.SelectedSheets
                .Any(selectedSheet => selectedSheet.SheetExistingAssociationsMatchesCurrentFileSets);
        }

        private static bool PublishingJobFrequencyIsRecurring(FrequencyType jobFrequency)
        {
            return jobFrequency != FrequencyType.RunOnce;
        }

        private void AssignPublishIfcConfigurationToJob(RevitSchedulerJob job)
        {
            // The configuration is written only when at least one source model was added. It comes
            // from the selected mapping alone, so one configuration covers every source model. Any
            // exception here, including one from a null selection, is rethrown as PublishException
            // with the original as the inner exception.
            if (job.SourceModels.Count > 0)
            {
                try
                {
                    job.IfcExportConfigurationJson = JsonConvert.SerializeObject(publishIfcViewModel.SelectedModelMappingViewModel.IfcExportConfiguration);
                }
                catch (Exception ex)
                {
                    throw new PublishException(Common.Properties.Resources.ScheduleWindow_ErrorMessage_Unexpected_WriteIfcConfiguration, ex);
                }
            }
        }

        private string GetCloudModelLocalCachePath()
        {
            var localUserId = document.Application.LoginUserId;
            var modelPath = document.GetWorksharingCentralModelPath();
            var projectId = modelPath.GetProjectGUID();
            var modelId = modelPath.GetModelGUID();
            string version = document.Application.VersionNumber;
            // Builds LOCALAPPDATA\Autodesk\Revit\Autodesk Revit
            // {version}\CollaborationCache\{login user id}\{project GUID}\{model GUID}.rvt from
            // the central model path's GUIDs. For version "2024" the folder is "Autodesk Revit
            // 2024".
            var localModelPath = Path.Combine(
                [
                Environment.GetEnvironmentVariable("LOCALAPPDATA"),
                "Autodesk",
                "Revit",
                $"Autodesk Revit {version}",
                "CollaborationCache",
                localUserId,
                projectId.ToString(),
                modelId.ToString() + ".rvt"
                ]
            );

            if (!File.Exists(localModelPath))
            {
                throw new ScheduleException(Resources.ScheduleWindow_ErrorMessage_CouldNotDetermineCloudModelPath);
            }

            return localModelPath;
        }
    }
}
