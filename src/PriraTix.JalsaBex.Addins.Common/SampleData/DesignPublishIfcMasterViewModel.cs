/*
 * Populates a PublishIfcMasterViewModelBase with ten identical sample source models for
 * design-time display. The constructor hands the context provider to the base. It then maps each
 * sample source model to a DesignPublishIfcModelMappingViewModel whose initialization data has
 * empty model, folder and discipline collections, and appends the results to
 * ModelMappingViewModels. CreateIfcModelMappingViewModel builds the same design mapping type from
 * whatever initialization data it is given, passing along ProjectAndHubContextProvider.
 */
using PriraTix.JalsaBex.Addins.Common.Extensions;
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.Models.Publishing;
using PriraTix.JalsaBex.Addins.Common.ViewModels.Publishing;

using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace PriraTix.JalsaBex.Addins.Common.SampleData
{
	public class DesignPublishIfcMasterViewModel : PublishIfcMasterViewModelBase
	{
		/// <summary>
		/// A getter rather than a field, so each access creates ten new source models with the same
		/// name and object label.
		/// </summary>
		private static List<PublishIfcSourceModel> DesignSourceModels
		{
			get
			{
				return 
				[
					CreateSourceModel("Sample Model.nwd"),
					CreateSourceModel("Sample Model.nwd"),
					CreateSourceModel("Sample Model.nwd"),
					CreateSourceModel("Sample Model.nwd"),
					CreateSourceModel("Sample Model.nwd"),
					CreateSourceModel("Sample Model.nwd"),
					CreateSourceModel("Sample Model.nwd"),
					CreateSourceModel("Sample Model.nwd"),
					CreateSourceModel("Sample Model.nwd"),
					CreateSourceModel("Sample Model.nwd")
				];
			}
		}

		private static PublishIfcSourceModel CreateSourceModel(string name)
		{
			// For "Sample Model.nwd" the second argument becomes "Sample Model.nwd [OBJECT]".
			return new PublishIfcSourceModel(name, $"{name} [OBJECT]");
		}

		/// <summary>
		/// Produces one mapping view model per sample source model. The empty read-only collections
		/// give each mapping no project models, folders or disciplines to choose from.
		/// </summary>
		private List<DesignPublishIfcModelMappingViewModel> CreateChildViewModels()
		{
			return DesignSourceModels
				.Select(sm => new DesignPublishIfcModelMappingViewModel(
					new PublishIfcDetailInitializationData
					{
						Project3dModels = new ReadOnlyObservableCollection<global::JalsaBex.Common.WebAPI.Models.Model.v2.Project3DModelSummaryExtended>([]),
						Project3dModelFolders = new ReadOnlyObservableCollection<global::JalsaBex.Common.WebAPI.Models.Model.v2.Project3DModelFolderSummary>([]),
						ProjectDisciplines = new ReadOnlyObservableCollection<global::JalsaBex.Common.WebAPI.Models.Model.v2.ProjectIssueDiscipline>([]), 
						SourceModel = sm
					}, ProjectAndHubContextProvider))
			.ToList();
		}

		public DesignPublishIfcMasterViewModel(ICurrentProjectAndHubContextProvider projectAndHubContextProvider) 
            : base(projectAndHubContextProvider)
		{
			// Appends ten mapping view models, one per entry of DesignSourceModels.
			ModelMappingViewModels.AddRange(CreateChildViewModels());
		}

		/// <summary>
		/// Uses the design mapping type for any initialization data, so mappings the base creates
		/// later match those added in the constructor.
		/// </summary>
		public override PublishIfcModelMappingViewModelBase CreateIfcModelMappingViewModel(PublishIfcDetailInitializationData initializationData)
		{
			return new DesignPublishIfcModelMappingViewModel(initializationData, ProjectAndHubContextProvider);
		}
	}
}
