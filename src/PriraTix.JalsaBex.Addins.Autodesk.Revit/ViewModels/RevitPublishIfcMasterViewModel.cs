/*
 * Adapts the shared IFC publish master to Revit: it creates Revit-specific model mapping view
 * models, exports every mapping to IFC and then uploads the successful exports. Export runs
 * synchronously, one mapping after another, and stores each result back on its mapping; upload
 * takes the export results, skips those with errors and uploads the rest one at a time. The
 * returned lists let the caller report per-model outcomes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Autodesk.Revit.UI;
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.Models.Publishing;
using PriraTix.JalsaBex.Addins.Common.Publishing;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Common.Utils;
using PriraTix.JalsaBex.Addins.Common.ViewModels.Publishing;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.ViewModels
{
    public class RevitPublishIfcMasterViewModel : PublishIfcMasterViewModelBase
    {
        private readonly UIApplication uiApplication;
        private readonly IfcUploader ifcUploader;

        /// <summary>
        /// Cast throws if any mapping is not the Revit type; the factory override below creates
        /// that type.
        /// </summary>
        private IEnumerable<RevitPublishIfcModelMappingViewModel> RevitModelMappingViewModels => ModelMappingViewModels.Cast<RevitPublishIfcModelMappingViewModel>();
        
        public new RevitPublishIfcModelMappingViewModel SelectedModelMappingViewModel
        {
            // Yields null when the base selection is not the Revit type instead of throwing.
            get => base.SelectedModelMappingViewModel as RevitPublishIfcModelMappingViewModel;
            set => base.SelectedModelMappingViewModel = value;
        }

        public RevitPublishIfcMasterViewModel(IJalsaBexApiClient apiClient, ProjectApiContext apiContext,
            UIApplication uiApplication, IPublishIfcSourceModelsProvider sourceModelsProvider, IfcUploader ifcUploader, ICurrentProjectAndHubContextProvider projectAndHubContextProvider)
            : base(apiClient, apiContext, sourceModelsProvider, projectAndHubContextProvider)
        {
            this.uiApplication = uiApplication;
            this.ifcUploader = ifcUploader;
        }

        /// <summary>
        /// Passes the Revit application and the shared API context to each new mapping.
        /// </summary>
        public override PublishIfcModelMappingViewModelBase CreateIfcModelMappingViewModel(PublishIfcDetailInitializationData initializationData)
        {
            return new RevitPublishIfcModelMappingViewModel(initializationData, ApiClient, ProjectApiContext, uiApplication, ProjectAndHubContextProvider);
        }

        public List<IfcPublishResult> ExportIfc(JalsaBexPublishContext publishContext)
        {
            var publishResults = new List<IfcPublishResult>();
            foreach (var modelMappingViewModel in RevitModelMappingViewModels)
            {
                // Every mapping is exported, and failed exports are returned too, carrying their
                // error.
                var publishResult = modelMappingViewModel.ExportIfc(publishContext);
                
                // update the source models result
                modelMappingViewModel.PublishResult = publishResult;
                
                publishResults.Add(publishResult);
            }

            return publishResults;
        }

        public async Task<List<IfcPublishResult>> UploadAllToJalsaBex(JalsaBexPublishContext publishContext, IEnumerable<IfcPublishResult> exportResults)
        {
            var publishResults = new List<IfcPublishResult>();

            // Publish the source models
            var publishableIfcs = exportResults.Where(er => !er.HasError).Select(exportResult => exportResult.Item);
            foreach (var publishableIfc in publishableIfcs)
            {
                var publishResult = await ifcUploader.UploadIfc(publishableIfc);
                // The result keeps the uploader's model id even when the upload reported an
                // exception.
                var publishIfcResult = new IfcPublishResult(publishableIfc, publishResult.ProjectModelId);
                if (publishResult.Exception != null)
                {
                    publishIfcResult.SetError(publishResult.Exception);
                    // Upload failures are marked on the result and logged, but do not stop the
                    // remaining uploads.
                    publishContext.LogIfcExportError(publishableIfc.IfcFileInfo, publishResult.Exception);
                }

                publishResults.Add(publishIfcResult);
            }

            return publishResults;
        }
    }
}
