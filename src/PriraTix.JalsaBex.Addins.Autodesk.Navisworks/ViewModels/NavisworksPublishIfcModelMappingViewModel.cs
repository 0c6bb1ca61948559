/*
 * Per-model mapping view model for Navisworks IFC publishing. It fixes the output extension to
 * .ifc, turns off view selection, and proposes a default IFC file name from the source model's
 * name when it is built. IFC settings open in a modal window bound to the Navisworks settings view
 * model.
 */
using System.IO;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Models.Publishing;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Views;
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.Models.Publishing;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Common.Utils;
using PriraTix.JalsaBex.Addins.Common.ViewModels.Publishing;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.ViewModels
{
    public class NavisworksPublishIfcModelMappingViewModel : PublishIfcModelMappingViewModelBase
    {
        protected override string GeneratedIfcExtension => ".ifc";

        public override bool IsViewSelectionEnabled => false;

        /// <summary>
        /// Reinterprets the base SourceModel as the Navisworks type; the as-cast yields null when
        /// the base model is of any other type.
        /// </summary>
        private new NavisworksPublishIfcSourceModel SourceModel => base.SourceModel as NavisworksPublishIfcSourceModel;


        public NavisworksPublishIfcModelMappingViewModel(
            IJalsaBexApiClient apiClient,
            ProjectApiContext apiContext,
            PublishIfcDetailInitializationData options,
            ICurrentProjectAndHubContextProvider projectAndHubContextProvider) : base(options, apiClient, apiContext,
            projectAndHubContextProvider)
        {
            ModelFileName = GetDefaultIfcFilename();
        }

        public override IfcSetupUpdatedEventArgs GetIfcSetupUpdatedEventArgs()
        {
            // Returns empty event arguments, so no Navisworks-specific setup data goes into them.
            return new IfcSetupUpdatedEventArgs();
        }

        private string GetDefaultIfcFilename()
        {
            // Drops the source name's extension and appends .ifc, e.g. a source named Site.nwd
            // gives Site.ifc.
            return Path.GetFileNameWithoutExtension(SourceModel.Name) + ".ifc";
        }

        protected override void OpenIfcSettingsView()
        {
            DisplayModalView<PublishIfcSettingsWindow, NavisworksPublishIfcSettingsViewModel>();
        }
    }
}
