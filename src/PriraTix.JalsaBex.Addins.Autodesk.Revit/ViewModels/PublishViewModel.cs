/*
 * Drives the publish dialog, which exports a chosen 3D view to IFC and uploads the result to a
 * project's 3D model folder. The constructor lists the document's user 3D views, starts loading
 * model folders from the API in the background, proposes a file name from the document title and
 * sets default export options. Choosing a view copies its phase into the configuration. PublishIfc
 * queues the export to run through ExternalEventHandler and writes a compressed file to the temp
 * folder. It then uploads the file asynchronously and finally deletes the temp files and clears
 * the publishing flag on the main view model.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.IFC;
using Autodesk.Revit.UI;
using PriraTix.JalsaBex.Addins.Autodesk.Revit.Commands;
using PriraTix.JalsaBex.Addins.Autodesk.Revit.IfcExport;
using PriraTix.JalsaBex.Addins.Autodesk.Revit.Views;
using PriraTix.JalsaBex.Addins.Common;
using PriraTix.JalsaBex.Addins.Common.Extensions;
using PriraTix.JalsaBex.Addins.Common.Utils;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using PriraTix.JalsaBex.Addins.Common.Views;
using Window = System.Windows.Window;
using PriraTix.JalsaBex.Web.WebAPI.Models.Model.v1;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.ViewModels
{
    public class PublishViewModel : ViewModel
    {
        private readonly JalsaBexViewModel jalsaBexViewModel;
        private readonly ExternalEventHandler externalEventHandler;
        private readonly UIDocument revitActiveUiDocument;

        public string Filename { get; set; }

        /// <summary>
        /// "Tower.ifc" or "Tower.IFCZIP" become "Tower.ifczip", because the extension check is
        /// lower-cased. "Tower" becomes "Tower.ifczip", and "Tower.rvt" becomes "Tower.rvt.ifczip".
        /// Export, upload and cleanup all use this same name, so they refer to the same temp file.
        /// </summary>
        private string GeneratedFilename
        {
            get
            {
                if (Path.GetExtension(Filename)?.ToLower() == ".ifc" || Path.GetExtension(Filename)?.ToLower() == ".ifczip")
                {
                    return Path.GetFileNameWithoutExtension(Filename) + ".ifczip";
                }
                return Filename + ".ifczip";
            }
        }

        public IFCExportConfiguration IfcExportConfiguration { get; set; }

        public Project3DModelFolder ModelsFolder { get; set; }
        public ListCollectionView ModelsFoldersViewSource { get; }
        public ICommand OpenSettingsCommand { get; }
        public ICommand PublishCommand { get; }

        private View3D view;

        public View3D View
        {
            get => view;
            set
            {
                view = value;
                OnPropertyChanged(nameof(View));
                // Selecting a view immediately overwrites ActivePhaseId in the current
                // configuration with that view's phase.
                UpdateActivePhase();
            }
        }

        public ListCollectionView ViewsViewSource { get; }

        private readonly ObservableCollection<Project3DModelFolder> modelFoldersCollection = new ObservableCollection<Project3DModelFolder>();

        public PublishViewModel(RevitCommandManager revitCommandManager)
        {
            revitActiveUiDocument = revitCommandManager.UIApplication.ActiveUIDocument;
            jalsaBexViewModel = revitCommandManager.MainWindowViewModel;
            externalEventHandler = revitCommandManager.ExternalEventHandler;

            OpenSettingsCommand = new RelayCommand(OpenSettingsView);
            // Publish is enabled only once a view is selected and the file name is not blank.
            PublishCommand = new RelayCommand(() => { DialogResult = true; },
                _ => View != null && !string.IsNullOrWhiteSpace(Filename));

            ViewsViewSource = (ListCollectionView)new CollectionViewSource
            {
                Source = RevitHelpers.GetUser3DViews(revitActiveUiDocument.Document).ToList(),
                SortDescriptions =
                {
                    new SortDescription("ViewName", ListSortDirection.Ascending)
                }
            }.View;
            ModelsFoldersViewSource = (ListCollectionView)new CollectionViewSource()
            {
                Source = modelFoldersCollection,
                SortDescriptions =
                {
                    new SortDescription(nameof(Project3DModelFolder.Name), ListSortDirection.Ascending)
                }
            }.View;
            // Folder loading is not awaited, so the collection starts empty and fills in when the
            // API call finishes.
            Load3DModelsFolders();

            // For a document titled "Tower.rvt" the proposed name is "Tower.ifc", which
            // GeneratedFilename turns into "Tower.ifczip".
            Filename = Path.GetFileNameWithoutExtension(revitActiveUiDocument.Document.Title) + ".ifc";

            // The defaults give compressed IFC 2x3 CV2 limited to elements visible in the chosen
            // view. They include Revit and IFC common property sets and do not store IFC GUIDs
            // back into the model.
            IfcExportConfiguration = IFCExportConfiguration.CreateDefaultConfiguration();
            IfcExportConfiguration.IFCVersion = IFCVersion.IFC2x3CV2;
            IfcExportConfiguration.IFCFileType = IFCFileFormat.IFCZIP;
            IfcExportConfiguration.Export2DElements = true;
            IfcExportConfiguration.VisibleElementsOfCurrentView = true;
            IfcExportConfiguration.ExportRoomsInView = true;
            IfcExportConfiguration.ExportInternalRevitPropertySets = true;
            IfcExportConfiguration.ExportIFCCommonPropertySets = true;
            IfcExportConfiguration.UseActiveViewGeometry = true;
            IfcExportConfiguration.IncludeSiteElevation = true;
            IfcExportConfiguration.StoreIFCGUID = false;
        }

        public void OpenSettingsView()
        {
            // The settings dialog edits the result of Clone(). Its configuration replaces the
            // current one only when the dialog ends with DialogResult true, so cancelling keeps
            // the current settings.
            PublishSettingsViewModel publishSettingsViewModel = new PublishSettingsViewModel(IfcExportConfiguration.Clone(), revitActiveUiDocument.Document);
            Window settingsWindow = new PublishSettingsWindow(publishSettingsViewModel);
            settingsWindow.ShowDialog();

            if (publishSettingsViewModel.DialogResult.GetValueOrDefault())
            {
                IfcExportConfiguration = publishSettingsViewModel.IfcExportConfiguration;
            }
        }

        public void PublishIfc()
        {
            // The flag is raised before queuing. It is lowered either in the catch of
            // PublishIfcInternal or when the upload continuation finishes.
            jalsaBexViewModel.IsIfcPublishing = true;
            // Dispatcher.CurrentDispatcher is read when the queued operation runs, so it is the
            // dispatcher of the thread that executes the operation.
            externalEventHandler.EnqueueOperation(uiApp => PublishIfcInternal(Dispatcher.CurrentDispatcher));
        }

        private void Load3DModelsFolders()
        {
            Dispatcher dispatcher = Dispatcher.CurrentDispatcher;
            // A fault is reported through the dispatcher captured above, because the continuation
            // may run on another thread.
            Load3DModelsFoldersAsync().ContinueWith(task =>
            {
                if (task.IsFaulted)
                {
                    dispatcher.Invoke(() => new ExceptionViewer(Resources.Error_Unexpected, task.Exception?.InnerException).ShowDialog());
                }
            });
        }

        private async Task Load3DModelsFoldersAsync()
        {
            ProjectApiContext context = new ProjectApiContext(jalsaBexViewModel.SelectedHub.Id, jalsaBexViewModel.SelectedProject.Id);
            var modelsFolders = await jalsaBexViewModel.ApiClient.GetProject3DModelsFolders(context);
            modelFoldersCollection.AddRange(modelsFolders);
        }

        private void PublishIfcInternal(Dispatcher dispatcher)
        {
            try
            {
                // Writes GeneratedFilename into the system temp folder, using the selected view's
                // id. An exception here goes to the catch, which clears the publishing flag and
                // shows the error.
                IfcExportHelpers.ExportDocument(revitActiveUiDocument.Document, Path.GetTempPath(), GeneratedFilename, IfcExportConfiguration, View.Id);


                // The upload is not awaited, and the message below appears while it runs. The
                // continuation runs whether or not the upload faulted, so the temp files are
                // removed and the flag is cleared in both cases.
                UploadIfcAsync().ContinueWith(task =>
                {
                    if (task.IsFaulted)
                    {
                        dispatcher.Invoke(new Action(() => new ExceptionViewer(Resources.Error_Unexpected_IfcUpload, task.Exception?.InnerException).ShowDialog()));
                    }

                    TryDeleteIfc();
                    jalsaBexViewModel.IsIfcPublishing = false;
                });
                dispatcher.Invoke(() => MessageBox.Show(Resources.PublishWindow_UploadInBackground, Resources.PublishWindow_Title));
            }
            catch (Exception e)
            {
                jalsaBexViewModel.IsIfcPublishing = false;
                dispatcher.Invoke(() => new ExceptionViewer(Resources.Error_Unexpected, e).ShowDialog());
            }
        }

        private void TryDeleteIfc()
        {
            try
            {
                // Each delete has its own try so that a failure on the IFC file still lets the
                // .log file be removed. Errors are ignored.
                File.Delete(Path.Combine(Path.GetTempPath(), GeneratedFilename));
            }
            catch { }
            try
            {
                File.Delete(Path.Combine(Path.GetTempPath(), GeneratedFilename + ".log"));
            }
            catch { }
        }

        private void UpdateActivePhase()
        {
            // A view without a phase parameter, or whose phase IFCPhaseAttributes.Validate
            // rejects, falls back to InvalidElementId. That value matches the settings dialog's
            // no-phase entry.
            ElementId phaseId = View.get_Parameter(BuiltInParameter.VIEW_PHASE)?.AsElementId();
            if (phaseId != null && !new IFCPhaseAttributes(phaseId, revitActiveUiDocument.Document).Validate())
                phaseId = null;
            IfcExportConfiguration.ActivePhaseId = phaseId ?? ElementId.InvalidElementId;
        }

        private async Task UploadIfcAsync()
        {
            ProjectApiContext context = new ProjectApiContext(jalsaBexViewModel.SelectedHub.Id, jalsaBexViewModel.SelectedProject.Id);

            // With no folder chosen, ModelsFolder?.Id passes null to the upload call.
            await jalsaBexViewModel.ApiClient.UploadIfcAsync(context, Path.GetTempPath(), GeneratedFilename, ModelsFolder?.Id, CancellationToken.None);
        }
    }
}
