/*
 * Navisworks-specific master view model for IFC publishing. It passes its dependencies to the
 * shared base and overrides the one factory, so each model mapping detail is created as a
 * NavisworksPublishIfcModelMappingViewModel.
 */
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Services;
using PriraTix.JalsaBex.Addins.Common;
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.Models.Publishing;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Common.Utils;
using PriraTix.JalsaBex.Addins.Common.ViewModels.Publishing;
using Caliburn.Micro;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.ViewModels
{
    public class NavisworksPublishIfcMasterViewModel : PublishIfcMasterViewModelBase
    {
        public NavisworksPublishIfcMasterViewModel(IJalsaBexApiClient apiClient, ProjectApiContext apiContext,
            IPublishIfcSourceModelsProvider sourceModelsProvider,
            ICurrentProjectAndHubContextProvider projectAndHubContextProvider) :
            base(apiClient, apiContext, sourceModelsProvider, projectAndHubContextProvider)
        {
        }

        /// <summary>
        /// Each mapping view model gets the base's ApiClient, ProjectApiContext and
        /// ProjectAndHubContextProvider plus the given initialization data. The source models
        /// provider is not passed on.
        /// </summary>
        public override PublishIfcModelMappingViewModelBase CreateIfcModelMappingViewModel(
            PublishIfcDetailInitializationData initializationData)
        {
            return new NavisworksPublishIfcModelMappingViewModel(ApiClient, ProjectApiContext, initializationData,
                ProjectAndHubContextProvider);
        }
    }
}
