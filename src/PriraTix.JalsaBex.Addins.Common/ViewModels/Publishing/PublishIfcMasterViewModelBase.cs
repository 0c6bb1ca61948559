/*
 * Runs a publish dialog in which each source 3D model from a provider becomes one child mapping
 * view model. All children share one set of project disciplines, 3D model summaries and model
 * folders. Initialize starts the loading tasks and reads the source models, and InitializeChildren
 * must come after it because it iterates those models to build and select the children. The shared
 * collections are filled on the UI thread as API calls finish, and children watch them through
 * read-only wrappers. Output file names are checked for case-insensitive duplicates after
 * initialization and whenever a child's ModelFileName changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using PriraTix.JalsaBex.Addins.Common.Extensions;
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.Models.Publishing;
using PriraTix.JalsaBex.Addins.Common.PresentationUtils;
using PriraTix.JalsaBex.Addins.Common.Properties;
using PriraTix.JalsaBex.Addins.Common.Publishing;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Common.Utils;
using JalsaBex.Common.WebAPI.Models.Model.v2;

namespace PriraTix.JalsaBex.Addins.Common.ViewModels.Publishing;

public abstract class PublishIfcMasterViewModelBase : ViewModel
{
    private readonly IPublishIfcSourceModelsProvider sourceModelsProvider;
    /// <summary>
    /// Filled once the folder request finishes; every child wraps this same instance, so folders
    /// added later appear in all of them.
    /// </summary>
    private readonly ObservableCollection<Project3DModelFolderSummary> modelFoldersCollection = new();

    private readonly ObservableCollection<Project3DModelSummaryExtended>
        modelsSummaryCollection = new();

    /// <summary>
    /// Both loading tasks started in Initialize are registered with this tracker.
    /// </summary>
    private readonly AsyncOperationsTracker load3DModelsOperationsTracker;

    /// <summary>
    /// Starts with one placeholder entry and is replaced wholesale once project details arrive.
    /// </summary>
    private readonly ObservableCollection<ProjectIssueDiscipline> projectDisciplines;
    private PublishIfcModelMappingViewModelBase selectedModelMappingViewModel;

    protected readonly ICurrentProjectAndHubContextProvider ProjectAndHubContextProvider;

    /// <summary>
    ///     Initialize master view model with all necessary services and data
    /// </summary>
    /// <param name="apiClient">API client to access project data</param>
    /// <param name="apiContext">Project api context</param>
    /// <param name="sourceModelsProvider">Provides source 3d model files to be published</param>
    /// <param name="projectAndHubContextProvider">Provider of current project and hub</param>
    protected PublishIfcMasterViewModelBase(
        IJalsaBexApiClient apiClient,
        ProjectApiContext apiContext,
        IPublishIfcSourceModelsProvider sourceModelsProvider,
        ICurrentProjectAndHubContextProvider projectAndHubContextProvider)
        : this(projectAndHubContextProvider)
    {
        // The chained constructor has already created the collections and set IsLoading, so only
        // the services remain to be assigned here.
        this.sourceModelsProvider = sourceModelsProvider;
        ApiClient = apiClient;
        ProjectApiContext = apiContext;
    }

    protected PublishIfcMasterViewModelBase(ICurrentProjectAndHubContextProvider projectAndHubContextProvider)
    {
        ProjectAndHubContextProvider = projectAndHubContextProvider;
        // The single placeholder gives children an entry to show before LoadDisciplinesAsync
        // clears the list and adds the real disciplines.
        projectDisciplines = new ObservableCollection<ProjectIssueDiscipline>
        {
            new() { Name = Resources.LoadingPlaceholder }
        };
        load3DModelsOperationsTracker = new AsyncOperationsTracker(tryToHandleException: true);
        ModelMappingViewModels = new ObservableCollection<PublishIfcModelMappingViewModelBase>();

        // Stays true until OnInitialized clears it.
        IsLoading = true;
    }

    protected IJalsaBexApiClient ApiClient { get; }

    protected ProjectApiContext ProjectApiContext { get; }

    /// <summary>
    ///     Source 3d model files to be published.
    /// </summary>
    private IReadOnlyCollection<PublishIfcSourceModel> SourceModels { get; set; }

    /// <summary>
    ///     Indicates whether it is possible to publish
    /// </summary>
    public bool CanPublish => ModelMappingViewModels.All(mvm => mvm.CanPublish);

    /// <summary>
    ///     View models of each model mapping (one source model to output file) to publish
    /// </summary>
    public ObservableCollection<PublishIfcModelMappingViewModelBase> ModelMappingViewModels { get; }

    public PublishIfcModelMappingViewModelBase SelectedModelMappingViewModel
    {
        get => selectedModelMappingViewModel;
        set
        {
            // Assigning the already selected instance returns early, so no change notification is
            // raised.
            if (Equals(value, selectedModelMappingViewModel))
            {
                return;
            }

            selectedModelMappingViewModel = value;
            OnPropertyChanged(nameof(SelectedModelMappingViewModel));
        }
    }

    /// <summary>
    /// This value is computed rather than stored, so InitializeChildren raises its change
    /// notification itself after the children are added.
    /// </summary>
    public bool HasSingleModelMappingViewModel => ModelMappingViewModels.Count == 1;

    public abstract PublishIfcModelMappingViewModelBase CreateIfcModelMappingViewModel(
        PublishIfcDetailInitializationData initializationData);

    protected override void Initialize()
    {
        // Folders load in one task, while disciplines and then model summaries load one after the
        // other in a second task.
        load3DModelsOperationsTracker.RegisterTask(RegisterInitializationTask(Load3DModelsFoldersAsync(), true));
        load3DModelsOperationsTracker.RegisterTask(RegisterInitializationTask(Load3DModelSummaryAsync(), true));

        // SourceModels must be set here, because InitializeChildren iterates it.
        SourceModels = sourceModelsProvider.GetAllSourceModels();
    }

    protected override void OnInitialized()
    {
        IsLoading = false;
        ValidateModel();
    }

    public override void InitializeChildren()
    {
        foreach (PublishIfcSourceModel sourceModel in SourceModels)
        {
            // Each child gets its own read-only wrappers over the same three collections, so
            // children can observe later additions but cannot modify the lists.
            PublishIfcDetailInitializationData initializationData = new()
            {
                SourceModel = sourceModel,
                ProjectDisciplines = new ReadOnlyObservableCollection<ProjectIssueDiscipline>(projectDisciplines),
                Project3dModels =
                    new ReadOnlyObservableCollection<Project3DModelSummaryExtended>(modelsSummaryCollection),
                Project3dModelFolders = new ReadOnlyObservableCollection<Project3DModelFolderSummary>(
                    modelFoldersCollection)
            };

            PublishIfcModelMappingViewModelBase mappingViewModel =
                CreateIfcModelMappingViewModel(initializationData);
            // Lets the master revalidate when a child's output name changes; Dispose removes this
            // handler again.
            mappingViewModel.PropertyChanged += ChildMappingViewModel_PropertyChanged;

            ModelMappingViewModels.Add(RegisterChildViewModel(mappingViewModel));
        }

        // When there are no source models, FirstOrDefault returns null and nothing is selected.
        SelectedModelMappingViewModel = ModelMappingViewModels.FirstOrDefault();
        OnPropertyChanged(nameof(HasSingleModelMappingViewModel));
    }

    private async Task Load3DModelSummaryAsync()
    {
        // Disciplines are awaited first, so the summary request only starts after project details
        // have been loaded.
        await LoadDisciplinesAsync(ProjectApiContext);

        IList<Project3DModelSummaryExtended> models3DSummary = await ApiClient.GetProject3DModelsSummary(ProjectApiContext);
        // Collections bound to the view are changed on the UI thread rather than on the thread
        // where the await resumed.
        OnUIThread(() =>
        {
            modelsSummaryCollection.AddRange(models3DSummary);
        });
    }


    private async Task LoadDisciplinesAsync(ProjectApiContext apiContext)
    {
        ProjectDetail projectDetail = await ApiClient.GetProjectDetails(apiContext);
        OnUIThread(() =>
        {
            // Clearing first removes the loading placeholder, so it does not stay alongside the
            // real disciplines.
            projectDisciplines.Clear();
            projectDisciplines.AddRange(projectDetail.Disciplines);
        });
    }

    private async Task Load3DModelsFoldersAsync()
    {
        IList<Project3DModelFolderSummary> folders = await ApiClient.GetProject3DModelsFolders(ProjectApiContext);
        OnUIThread(() =>
        {
            modelFoldersCollection.AddRange(folders);
        });
    }

    /// <summary>
    ///     Returns list of <see cref="PublishableIfc" /> to be published.
    /// </summary>
    /// <param name="publishContext">
    ///     Information about project and hub of source model file used to preparing output file to be
    ///     published
    /// </param>
    public IEnumerable<PublishableIfc> GetPublishableItems(JalsaBexPublishContext publishContext) =>
        ModelMappingViewModels.Select(vm => vm.ToPublishableIfc(publishContext)).ToList();

    private void ChildMappingViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // Only a change to the output file name can create or resolve a duplicate, so other
        // property changes are ignored.
        if (e.PropertyName == nameof(PublishIfcModelMappingViewModelBase.ModelFileName))
        {
            // To avoid duplicate output files
            ValidateModel();
        }
    }

    private void ValidateModel()
    {
        // Names are trimmed and lowercased before grouping, so "Wall.ifc " and "wall.ifc" fall
        // into one group. Only the first group with more than one member is reported.
        IGrouping<string, PublishIfcModelMappingViewModelBase>? duplicateFileNameGroup = ModelMappingViewModels
            .GroupBy(vm => vm.ModelFileName.Trim().ToLower())
            .FirstOrDefault(group => group.Count() > 1);

        if (duplicateFileNameGroup is not null)
        {
            // The message names the source model of the first mapping in the duplicate group, not
            // every model that collides.
            SetError(Resources.PublishIfc_TwoModelsHaveTheSameOutputFilenameErrorMessage +
                     duplicateFileNameGroup.First().SourceModel.Name);
        }
        else
        {
            // Passing null clears any earlier duplicate-name error once the names are unique
            // again.
            SetError(null);
        }
    }

    protected override void Dispose(bool disposing)
    {
        // Unregister 
        if (disposing)
        {
            // Detaching the handler means children that are still referenced elsewhere no longer
            // call back into this disposed master.
            foreach (PublishIfcModelMappingViewModelBase modelMappingViewModel in ModelMappingViewModels)
            {
                modelMappingViewModel.PropertyChanged -= ChildMappingViewModel_PropertyChanged;
            }
        }

        base.Dispose(disposing);
    }
}
