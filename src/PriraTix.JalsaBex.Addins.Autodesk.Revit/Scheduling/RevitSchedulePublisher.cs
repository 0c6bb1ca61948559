/*
 * Runs a scheduled publish inside Revit. OpenDocument opens and activates the job's model, and the
 * two customization hooks then fill Revit view models from the job. OpenDocument stores the opened
 * UIDocument in a field that CustomizeIfcMappingViewModel and ConfigureSheetsPublishing read, so
 * it must run before them or they dereference null. Workshared and cloud models are reloaded from
 * central before use. A non-cloud workshared model whose central file cannot be found stops the
 * job with a ScheduleException.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PriraTix.JalsaBex.Addins.Autodesk.Revit.IfcExport;
using PriraTix.JalsaBex.Addins.Autodesk.Revit.Models;
using PriraTix.JalsaBex.Addins.Autodesk.Revit.SheetsHandling;
using PriraTix.JalsaBex.Addins.Autodesk.Revit.ViewModels;
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.Models.Schedule;
using PriraTix.JalsaBex.Addins.Common.Providers;
using PriraTix.JalsaBex.Addins.Common.Scheduler;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using PriraTix.JalsaBex.Addins.Common.ViewModels.Publishing;
using PriraTix.JalsaBex.Addins.Common.ViewModels.Scheduling;
using Newtonsoft.Json;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.Scheduling;

public class RevitSchedulePublisher : SchedulePublisherBase
{
    private readonly UIApplication uiApplication;
    /// <summary>
    /// Set only by OpenDocument and null until then.
    /// </summary>
    private UIDocument? uiDocument;
    
    protected override string FeatureFlagName => "PublishFromRevit";

    public RevitSchedulePublisher(
        UIApplication uiApplication,
        ICurrentProjectAndHubContextProvider currentProjectAndHubProvider,
        JalsaBexApiClient apiClient,
        IFeatureFlagsCache featureFlagsCache,
        ScheduleJobManagerBase jobManager,
        IPublishIfcSourceModelsProvider sourceModelsProvider,
        IApiContextFactory apiContextFactory,
        OauthCredentialCache credentialCache,
        IConfigurationProvider configurationProvider,
        SchedulerLogger logger) :
        base(
            apiClient,
            currentProjectAndHubProvider,
            featureFlagsCache,
            jobManager,
            sourceModelsProvider,
            apiContextFactory,
            credentialCache,
            configurationProvider,
            logger)
    {
        this.uiApplication = uiApplication;
    }

    protected override void ConfigureAdditionalPublishModules(IfcSchedulerJobBase job, PublishViewModelBase publishViewModel)
    {
        // Both casts throw if the base passes a non-Revit view model or job.
        ConfigureSheetsPublishing((RevitPublishViewModel)publishViewModel, (RevitSchedulerJob)job);
    }
    
    protected override void OpenDocument(IfcSchedulerJobBase job)
    {
        // Lets the scheduler open a local copy that was created under a different Revit user name.
        var revitOpenOptions = new OpenOptions()
        {
            AllowOpeningLocalByWrongUser = true,
        };

        var projectPath = ModelPathUtils.ConvertUserVisiblePathToModelPath(job.DocumentFilePath);

        uiDocument = this.uiApplication.OpenAndActivateDocument(projectPath, revitOpenOptions, false);

        // isLinkedModel holds whether RevitUtils reports the model as stored in the cloud. The
        // File.Exists check below runs only when it is false.
        var isLinkedModel = RevitUtils.GetIsModelInCloud(uiDocument.Document);
        if (uiDocument.Document.IsWorkshared)
        {
            var centralModelPath = uiDocument.Document.GetWorksharingCentralModelPath();

            if (!isLinkedModel)
            {
                var visiblePath = ModelPathUtils.ConvertModelPathToUserVisiblePath(centralModelPath);
                if (!File.Exists(visiblePath))
                {
                    throw new ScheduleException(
                        $"Could not sync with the central model because it is inaccessible. Check that the file exists and you have the rights to read it: {visiblePath}");
                }
            }
        }

        // ReloadLatest runs after the accessibility check, so a missing central file fails with
        // the readable ScheduleException above. Cloud documents are reloaded even when they are
        // not workshared.
        if (isLinkedModel || uiDocument.Document.IsWorkshared)
        {
            var options = new ReloadLatestOptions();
            uiDocument.Document.ReloadLatest(options);
        }
    }

    /// <summary>
    /// Customizes the IFC model mapping view model with Revit-specific settings.
    /// Sets export warning suppression, restores IFC export configuration from job JSON,
    /// and auto-selects the 3D view matching the scheduling model's ViewUniqueId or ViewId.
    /// </summary>
    protected override void CustomizeIfcMappingViewModel(
        PublishIfcModelMappingViewModelBase mappingViewModel,
        IfcSchedulerJobBase job,
        SchedulingModelPublishConfiguration schedulingModel)
    {
        var revitVm = (RevitPublishIfcModelMappingViewModel)mappingViewModel;
        revitVm.AreExportWarningsSuppressed = true;
        revitVm.IfcExportConfiguration =
            JsonConvert.DeserializeObject<IfcExportConfiguration>(job.IfcExportConfigurationJson);
        // ViewUniqueId takes precedence, and the numeric ViewId is compared with view.Id.Value
        // only when ViewUniqueId is null. If no 3D view matches, SelectedView becomes null.
        var selectedView3DModel = RevitHelpers.Get3DViews(uiDocument.Document).Where(view =>
            schedulingModel.ViewUniqueId == null
                ? schedulingModel.ViewId == view.Id.Value
                : schedulingModel.ViewUniqueId == view.UniqueId).Select(v => new ThreeDViewModel(v)).FirstOrDefault();
        mappingViewModel.SelectedView = selectedView3DModel;
    }

    private void ConfigureSheetsPublishing(RevitPublishViewModel publishViewModel, RevitSchedulerJob job)
    {
        // With null ModelSheets, the comparison becomes null > 0, which is false. Null and empty
        // lists therefore both turn sheets publishing off.
        var isActive = job.ModelSheets?.Count > 0;
        publishViewModel.SummaryViewModel.IsSheetsPublishActive = isActive;

        if (!isActive) return;

        var sheetsViewModel = publishViewModel.PublishSheetsViewModel;
        // Sheets are matched by UniqueId. Job sheets that no longer exist, or that
        // GetAllSupportedSheets rejects, are dropped without notice.
        var selectedSheetViewModels = SheetUtils.GetAllSupportedSheets(uiDocument.Document).Where(
                sVm => job.ModelSheets.Any(sid => sid.UniqueId == sVm.Sheet.UniqueId))
            .ToList();

        // Only the first job sheet's FileSets are read, and file sets listed on other entries are
        // ignored. Names stay empty because the job holds only ids.
        var selectedFileSets = job.ModelSheets.First().FileSets.Select(fileSetId =>
            new FileSetPropertyModel { Id = fileSetId, Name = "" }).ToList();

        sheetsViewModel.SetSelectedSheets(selectedSheetViewModels);
        sheetsViewModel.SetSelectedFileSets(selectedFileSets);
    }
}
