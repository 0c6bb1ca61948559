/*
 * Abstract base view model for choosing where an exported IFC file goes in a project. The user
 * picks a file name, an upload mode (new model or revision of an existing one), a target model, a
 * folder, disciplines and a view. Setters for the name, target model, mode and view all go through
 * OnIfcSetupUpdated. That method asks the derived class for event args, caches CanPublish from
 * them and raises IfcSetupUpdated. After the parent initializes, an existing model with the same
 * name is looked up and, if found, selected as the target in AddRevision mode. ToPublishableIfc
 * finally packs the file location and upload settings for the publish step.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Data;
using System.Windows.Input;
using PriraTix.JalsaBex.Addins.Common.Attributes;
using PriraTix.JalsaBex.Addins.Common.Exceptions;
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.Logging;
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.Models.Publishing;
using PriraTix.JalsaBex.Addins.Common.Publishing;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Common.Utils;
using PriraTix.JalsaBex.Addins.Common.ViewModels.Extensions;
using PriraTix.JalsaBex.Addins.Common.Properties;
using PriraTix.JalsaBex.Common.SharedTypes.Projects;
using JalsaBex.Common.IO;
using JalsaBex.Common.WebAPI.Models.Model.v2;

namespace PriraTix.JalsaBex.Addins.Common.ViewModels.Publishing
{
    public abstract class PublishIfcModelMappingViewModelBase : ViewModel
    {
        /// <summary>
        /// Left null by the constructors that don't take an API client; it is used for recognition
        /// with several name matches and by ExistsParentModel.
        /// </summary>
        private readonly IJalsaBexApiClient apiClient;

        private readonly ProjectApiContext projectApiContext;

        private readonly ReadOnlyObservableCollection<ProjectIssueDiscipline> projectDisciplines;
        private string modelFileName;
        private IfcUploadOption uploadMode;
        private Project3DModelSummaryExtended selectedModelSummary;
        private bool isRecognizedAsRevision;
        private bool isRevision;
        private DisplayNameModel selectedView;
        /// <summary>
        /// Models already known for the project, matched by name during recognition and shown
        /// sorted through ModelsSummaryView.
        /// </summary>
        private readonly ReadOnlyObservableCollection<Project3DModelSummaryExtended> modelsSummaryCollection;

        protected abstract string GeneratedIfcExtension { get; }

        public PublishIfcSourceModel SourceModel { get; }

        protected object IfcExportConfiguration { get; set; }

        public bool CanPublish { get; private set; }

        public bool IsRevision
        {
            get => isRevision;

            private set
            {
                if (value == isRevision)
                {
                    return;
                }

                isRevision = value;
                OnPropertyChanged(nameof(IsRevision));
            }
        }

        [ValidatableProperty]
        [RequiredNonWhitespaceString]
        public string ModelFileName
        {
            get => modelFileName;

            set
            {
                if (value == modelFileName)
                {
                    return;
                }

                modelFileName = value;
                // Editing the name drops the "recognized" flag, because recognition was keyed to
                // the old name; the chosen mode and target model stay as they were.
                IsRecognizedAsRevision = false;

                NotifyOfPropertyChange(nameof(ModelFileName));
                OnIfcSetupUpdated();
            }
        }

        public Project3DModelSummaryExtended SelectedModelSummary
        {
            get => selectedModelSummary;

            set
            {
                if (Equals(value, selectedModelSummary))
                {
                    return;
                }

                selectedModelSummary = value;
                UpdateIsRevision();

                NotifyOfPropertyChange(nameof(SelectedModelSummary));
                OnIfcSetupUpdated();
            }
        }

        public Project3DModelFolderSummary SelectedModelsFolder { get; set; }

        public ListCollectionView ModelsFoldersView { get; }

        /// <summary>
        /// Each read builds a new CollectionViewSource, so every access returns a fresh view sorted
        /// by name.
        /// </summary>
        public ICollectionView ModelsSummaryView
        {
            get
            {
                var view = new CollectionViewSource { Source = modelsSummaryCollection };
                view.SortDescriptions.Add(new SortDescription(nameof(Project3DModelSummary.Name), ListSortDirection.Ascending));

                return view.View;
            }
        }

        public ICollectionView LabelsCollectionView { get; }

        private ObservableCollection<ProjectIssueDiscipline> selectedDisciplines;
        private readonly ICurrentProjectAndHubContextProvider? projectAndHubContextProvider;

        public ObservableCollection<ProjectIssueDiscipline> SelectedDisciplines
        {
            get => selectedDisciplines;

            set
            {
                if (Equals(value, selectedDisciplines))
                {
                    return;
                }

                selectedDisciplines = value;
                OnPropertyChanged(nameof(SelectedDisciplines));
            }
        }

        public IfcUploadOption UploadMode
        {
            get => uploadMode;
            set
            {
                if (value == uploadMode)
                {
                    return;
                }

                uploadMode = value;
                UpdateIsRevision();

                NotifyOfPropertyChange(nameof(UploadMode));
                OnIfcSetupUpdated();
            }
        }

        public bool IsRecognizedAsRevision
        {
            get => isRecognizedAsRevision;
            private set
            {
                if (value == isRecognizedAsRevision)
                {
                    return;
                }

                isRecognizedAsRevision = value;
                OnPropertyChanged(nameof(IsRecognizedAsRevision));
            }
        }

        public ICommand OpenIfcSettingsCommand { get; }

        public ListCollectionView ViewsList { get; protected set; }

        public abstract bool IsViewSelectionEnabled { get; }

        public DisplayNameModel SelectedView
        {
            get => selectedView;
            // Unlike the other setters there is no equality check, so assigning the same view
            // still runs both hooks.
            set
            {
                selectedView = value;

                OnPropertyChanged(nameof(SelectedView));
                OnSelectedViewUpdated();
                OnIfcSetupUpdated();
            }
        }

        public event EventHandler<IfcSetupUpdatedEventArgs> IfcSetupUpdated;

        public IfcPublishResult PublishResult { get; set; }

        /// <summary>
        /// Uses the project's own label for the discipline attribute when project details are
        /// available, otherwise the resource text.
        /// </summary>
        public string DisciplineAttributeLabel =>
            projectAndHubContextProvider?.SelectedProjectDetails?.ProjectDetail?.ProjectSystemAttributeNames?.GetLabel(ProjectSystemAttributeType.Discipline) ?? Resources.PublishWindow_Label_Discipline;

        protected PublishIfcModelMappingViewModelBase(PublishIfcDetailInitializationData initializationData, IJalsaBexApiClient apiClient, ProjectApiContext projectApiContext, ICurrentProjectAndHubContextProvider projectAndHubContextProvider)
            :this(initializationData)
        {
            this.apiClient = apiClient;
            this.projectApiContext = projectApiContext;
            this.projectAndHubContextProvider = projectAndHubContextProvider;
        }

        protected PublishIfcModelMappingViewModelBase(PublishIfcDetailInitializationData initializationData, ICurrentProjectAndHubContextProvider projectAndHubContextProvider)
            : this(initializationData)
        {
            this.projectAndHubContextProvider = projectAndHubContextProvider;
        }

        protected PublishIfcModelMappingViewModelBase(PublishIfcDetailInitializationData initializationData)
        {
            SourceModel = initializationData.SourceModel;
            modelsSummaryCollection = initializationData.Project3dModels;
            projectDisciplines = initializationData.ProjectDisciplines;

            OpenIfcSettingsCommand = new RelayCommand(OpenIfcSettingsView);

            var view = new CollectionViewSource { Source = initializationData.Project3dModelFolders };
            view.SortDescriptions.Add(new SortDescription(nameof(Project3DModelFolderSummary.Name), ListSortDirection.Ascending));

            ModelsFoldersView = (ListCollectionView)view.View;

            SelectedDisciplines = new ObservableCollection<ProjectIssueDiscipline>();
            // A discipline with Id 0 is preselected when the project defines one.
            var noDisciplineLabel = projectDisciplines.FirstOrDefault(pl => pl.Id == 0);
            if (noDisciplineLabel != null)
            {
                SelectedDisciplines.Add(noDisciplineLabel);
            }
            LabelsCollectionView = CreateSortedCollectionViewSource(projectDisciplines, nameof(ProjectIssueDiscipline.Name));
            LabelsCollectionView.CollectionChanged += LabelsCollectionView_CollectionChanged;

            // Set through the property so revision state and setup notifications follow the same
            // path as later user changes.
            UploadMode = IfcUploadOption.CreateModel;

            // Stays true until OnParentInitialized has finished model recognition.
            IsLoading = true;
        }

        private void LabelsCollectionView_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // A reset means the list was rebuilt, so the whole selection is dropped.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                SelectedDisciplines.Clear();
                return;
            }

            // Removes selected disciplines that are no longer in the project list. ToList is
            // needed because the loop removes from the same collection Except reads from.
            foreach (var discipline in SelectedDisciplines.Except(projectDisciplines).ToList())
            {
                SelectedDisciplines.Remove(discipline);
            }
        }

        protected override async Task OnParentInitialized()
        {
            // Recognition has to finish before loading ends, because it can switch the mode and
            // the target model.
            await RegisterInitializationTask(AutoDetectCurrentModelRevisionMode()).Task;

            IsLoading = false;
        }

        protected virtual void OnSelectedViewUpdated()
        {
        }

        public PublishableIfc ToPublishableIfc(JalsaBexPublishContext publishContext)
        {
            var ifc = new IfcFileInfo(SourceModel, publishContext.OutputDirectory, GetGeneratedFilename());

            var uploadSettings = new IfcUploadSettings(
                UploadMode,
                SelectedDisciplines?.Select(d => d.Id).ToList(),
                SelectedModelsFolder?.Id,
                SelectedModelSummary?.Id
            );

            return new PublishableIfc(ifc, uploadSettings);
        }

        private string GetGeneratedFilename()
        {
            var escapedFileName = PathUtils.SanitizeFilename(ModelFileName);
            // The extension check is case-insensitive. For example, "Tower.IFC" becomes "Tower"
            // plus GeneratedIfcExtension, while "Tower.rvt" keeps its extension and becomes
            // "Tower.rvt" plus GeneratedIfcExtension.
            if (Path.GetExtension(escapedFileName)?.ToLower() == ".ifc" || Path.GetExtension(escapedFileName)?.ToLower() == ".ifczip")
            {
                return Path.GetFileNameWithoutExtension(escapedFileName) + GeneratedIfcExtension;
            }

            return escapedFileName + GeneratedIfcExtension;
        }

        public abstract IfcSetupUpdatedEventArgs GetIfcSetupUpdatedEventArgs();
        protected abstract void OpenIfcSettingsView();

        private void UpdateIsRevision()
        {
            // Revision mode counts only when a target model is also chosen.
            IsRevision = UploadMode == IfcUploadOption.AddRevision && SelectedModelSummary != null;

            // Replaces the selection with a new collection rather than editing it. In revision
            // mode it copies the target model's disciplines, e.g. model ids {3,5} against project
            // ids {0,3,5,7} give {3,5}. In every other case the selection is emptied, including
            // the Id 0 default.
            SetSelectedDisciplines(
                IsRevision && SelectedModelSummary?.Disciplines != null
                    ? new HashSet<int>(SelectedModelSummary?.Disciplines.Select(d => d.Id))
                    : new HashSet<int>()
            );
        }

        private async Task<int?> TryRecognizeModel()
        {
            // Model names are compared with the file name exactly, ignoring case.
            var filteredByNameModels = modelsSummaryCollection
                .Where(m => m.Name.Equals(ModelFileName, StringComparison.InvariantCultureIgnoreCase))
                .Select(m => m.Id).ToList();

            if (filteredByNameModels.Count == 0)
            {
                return null;
            }

            if (filteredByNameModels.Count == 1)
            {
                // A single match is taken without calling the API.
                return filteredByNameModels.Single();
            }

            int? oldestModelId = null;
            var oldestCreationDate = DateTime.MaxValue;

            // With several same-named models, their full details are fetched so the revision
            // history can decide between them.
            var revisions = await apiClient.GetProject3DModels(projectApiContext, filteredByNameModels);
            foreach (var model in revisions)
            {
                // For each model, this finds its earliest revision named like the file. The model
                // whose such revision is earliest overall wins; on equal dates the first one read
                // is kept because of the strict comparison. If no model has a matching revision,
                // the result is null.
                var oldestRevision = model.Revisions
                    .Where(r => r.Name.Equals(ModelFileName, StringComparison.InvariantCultureIgnoreCase))
                    .OrderBy(r => r.CreationDate)
                    .FirstOrDefault();

                if (oldestRevision is not null && oldestRevision.CreationDate < oldestCreationDate)
                {
                    oldestModelId = model.Id;
                    oldestCreationDate = oldestRevision.CreationDate;
                }
            }

            return oldestModelId;
        }

        private void OnIfcSetupUpdated()
        {
            var eventArgs = GetIfcSetupUpdatedEventArgs();

            // CanPublish is cached here without a property-change notification, and listeners get
            // the same value through the event args.
            CanPublish = eventArgs.CanPublish;

            IfcSetupUpdated?.Invoke(this, eventArgs);
        }

        private void SetSelectedDisciplines(HashSet<int> labelIds)
        {
            // Ids with no matching project discipline are ignored.
            SelectedDisciplines = new ObservableCollection<ProjectIssueDiscipline>(projectDisciplines.Where(pd => labelIds.Contains(pd.Id)));
        }

        protected static void LogIfcExportFailures(ILogger logger, IList<string> warningMessages)
        {
            foreach (var message in warningMessages)
            {
                // Warnings are logged at Info level, one entry per message.
                logger.Info("IFC Export Warning: " + message);
            }
        }

        private async Task AutoDetectCurrentModelRevisionMode()
        {
            var recognizedModelId = await TryRecognizeModel();

            if (recognizedModelId.HasValue)
            {
                // The recognized id is looked up again in the local collection. A model found only
                // through the API is ignored.
                var modelSummary = modelsSummaryCollection.FirstOrDefault(m => m.Id == recognizedModelId.Value);
                if (modelSummary != null)
                {
                    // The model is set before the mode, so the mode switch below already sees a
                    // target model when it computes IsRevision and copies disciplines.
                    SelectedModelSummary = modelSummary;
                    IsRecognizedAsRevision = true;
                    UploadMode = IfcUploadOption.AddRevision;

                    // Re-derives revision state and disciplines even when both setters above
                    // returned early because their values were unchanged.
                    UpdateIsRevision();
                }
            }
        }

        public async Task<bool> ExistsParentModel(int? parentModelId)
        {
            var parentModelExists = false;
            // A null id gives false without an API call.
            if (parentModelId != null)
            {
                try
                {
                    // Any non-null model from the API means the parent exists.
                    parentModelExists = await apiClient.GetProject3DModel(projectApiContext, parentModelId.Value) != null;
                }
                catch (ApiException ex) when (ex.Response.StatusCode == HttpStatusCode.NotFound)
                {
                    parentModelExists = false;
                }
            }

            return parentModelExists;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (disposing)
            {
                // Detaches the handler added in the constructor, so the collection view no longer
                // holds a reference to this view model.
                LabelsCollectionView.CollectionChanged -= LabelsCollectionView_CollectionChanged;
            }
        }
    }
}
