/*
 * Supplies a concrete PublishIfcModelMappingViewModelBase for design time. It reports a
 * placeholder extension, enables view selection, and turns the setup-event and settings-view hooks
 * into no-ops. The parameterless constructor builds sample initialization data with empty
 * collections and one sample source model. The two-argument constructor is the one
 * DesignPublishIfcMasterViewModel calls.
 */
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.Models.Publishing;
using PriraTix.JalsaBex.Addins.Common.ViewModels.Publishing;

using System.Collections.ObjectModel;

namespace PriraTix.JalsaBex.Addins.Common.SampleData
{
    public class DesignPublishIfcModelMappingViewModel : PublishIfcModelMappingViewModelBase
    {
        /// <summary>
        /// Placeholder extension, so generated names in a preview end in ".dummy".
        /// </summary>
        protected override string GeneratedIfcExtension { get; } = ".dummy";
        public override bool IsViewSelectionEnabled { get; } = true;

        /// <summary>
        /// Calls the base overload that takes only initialization data, with no context provider.
        /// </summary>
        public DesignPublishIfcModelMappingViewModel() 
            : base(CreateSampleIfcInitializationData())
        {
        }

        public DesignPublishIfcModelMappingViewModel(PublishIfcDetailInitializationData initData, ICurrentProjectAndHubContextProvider projectAndHubContextProvider) 
            : base(initData, projectAndHubContextProvider)
        {
        }

        /// <summary>
        /// Empty read-only collections leave the preview with nothing to choose in its model,
        /// folder and discipline lists.
        /// </summary>
        private static PublishIfcDetailInitializationData CreateSampleIfcInitializationData()
        {
            return new PublishIfcDetailInitializationData
            {
                Project3dModelFolders = new ReadOnlyObservableCollection<global::JalsaBex.Common.WebAPI.Models.Model.v2.Project3DModelFolderSummary>([]),
                Project3dModels = new ReadOnlyObservableCollection<global::JalsaBex.Common.WebAPI.Models.Model.v2.Project3DModelSummaryExtended>([]),
                ProjectDisciplines = new ReadOnlyObservableCollection<global::JalsaBex.Common.WebAPI.Models.Model.v2.ProjectIssueDiscipline>([]),
                SourceModel = new PublishIfcSourceModel("This is a sample model.rvt", "This is a sample model (the object)")
            };
        }

        public override IfcSetupUpdatedEventArgs GetIfcSetupUpdatedEventArgs()
        {
            // Returns null, so callers of this override receive no setup-updated arguments.
            return null;
        }

        /// <summary>
        /// Empty body: requesting the settings view does nothing at design time.
        /// </summary>
        protected override void OpenIfcSettingsView()
        {
        }
    }
}
