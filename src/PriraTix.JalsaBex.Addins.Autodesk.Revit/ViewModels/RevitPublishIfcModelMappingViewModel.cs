/*
 * Prepares one Revit document for IFC publishing: it lists the document's user 3D views behind a
 * "None" entry, sets default IFC export options, and exports the chosen view to a zipped IFC file.
 * The constructor captures the active document and builds the view list with only "None" in it.
 * Initialize then applies the default configuration and adds the real views on the UI thread. Each
 * change of selected view copies that view's phase into the shared export configuration. ExportIfc
 * reads that configuration and the selected view, and GetIfcSetupUpdatedEventArgs reports whether
 * the current choices can be published.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Data;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.IFC;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using PriraTix.JalsaBex.Addins.Autodesk.Revit.IfcExport;
using PriraTix.JalsaBex.Addins.Autodesk.Revit.Models;
using PriraTix.JalsaBex.Addins.Autodesk.Revit.Views;
using PriraTix.JalsaBex.Addins.Common.Extensions;
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.Logging;
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.Models.Publishing;
using PriraTix.JalsaBex.Addins.Common.Publishing;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Common.Utils;
using PriraTix.JalsaBex.Addins.Common.ViewModels.Publishing;
using JalsaBex.Common.IO;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.ViewModels
{
    public class RevitPublishIfcModelMappingViewModel : PublishIfcModelMappingViewModelBase
    {
        private readonly Document activeDocument;
        private readonly UIApplication uiApplication;
        /// <summary>
        /// Mutable backing list; ViewsListSource wraps it read-only, and ViewsList is a sorted view
        /// over that wrapper.
        /// </summary>
        private readonly ObservableCollection<ThreeDViewModel> viewsListSource;


        /// <summary>
        /// Passed as the last argument to IfcExportHelpers.ExportDocument.
        /// </summary>
        public bool AreExportWarningsSuppressed { get; set; }

        /// <summary>
        /// Hides the base property; reads yield null when the base value is not a ThreeDViewModel.
        /// </summary>
        public new ThreeDViewModel SelectedView
        {
            get => base.SelectedView as ThreeDViewModel;
            set => base.SelectedView = value;
        }

        public new ReadOnlyObservableCollection<ThreeDViewModel> ViewsListSource { get; }

        /// <summary>
        /// Matches the IFCFileType of IfcZIP set in SetIfcExportDefaultConfiguration.
        /// </summary>
        protected override string GeneratedIfcExtension => ".ifcZIP";

        public override bool IsViewSelectionEnabled => true;

        /// <summary>
        /// Reads yield null when the base holds a configuration of another type.
        /// </summary>
        public new IfcExportConfiguration IfcExportConfiguration
        {
            get => base.IfcExportConfiguration as IfcExportConfiguration;
            set => base.IfcExportConfiguration = value;
        }



        public RevitPublishIfcModelMappingViewModel(
            PublishIfcDetailInitializationData initializationData,
            IJalsaBexApiClient apiClient,
            ProjectApiContext apiContext,
            UIApplication uiApplication,
            ICurrentProjectAndHubContextProvider projectAndHubContextProvider)
            : base(initializationData, apiClient, apiContext, projectAndHubContextProvider)
        {
            // Captured once, so the view model keeps using this document even if another one
            // becomes active later.
            activeDocument = uiApplication.ActiveUIDocument.Document;
            this.uiApplication = uiApplication;

            // Create the "None" placeholder entry first (it will appear first because of descending sort)
            viewsListSource = new ObservableCollection<ThreeDViewModel>
            {
                new ThreeDViewModel(Resources.PublishWindow_Combobox_View_NoneSelected)
            };
            ViewsListSource = new ReadOnlyObservableCollection<ThreeDViewModel>(viewsListSource);

            // Sorting by IsNone descending puts the "None" entry (true) above every real view, and
            // real views follow in name order, e.g. None, "A", "B".
            var cvs = new CollectionViewSource { Source = ViewsListSource };
            cvs.SortDescriptions.Add(new SortDescription(nameof(ThreeDViewModel.IsNone), ListSortDirection.Descending));
            cvs.SortDescriptions.Add(new SortDescription(nameof(ThreeDViewModel.DisplayName), ListSortDirection.Ascending));
            ViewsList = cvs.View as ListCollectionView;
        }

        protected override void Initialize()
        {
            base.Initialize();

            // The configuration exists before the views are added, so UpdateActivePhase has a
            // configuration to write to.
            SetIfcExportDefaultConfiguration();

            OnUIThread(() =>
            {
                // Add views after the "None" entry
                viewsListSource.AddRange(RevitHelpers.GetUser3DViews(activeDocument).Select(v => new ThreeDViewModel(v)));

                // Starts with no real view chosen. First throws if no "None" entry exists, but the
                // constructor always adds one.
                SelectedView = ViewsListSource.First(v => v.IsNone);
            });
        }

        protected override void OnSelectedViewUpdated()
        {
            UpdateActivePhase();
        }

        /// <summary>
        /// Replaces the whole configuration with a fresh default plus the fixed overrides below, so
        /// any earlier edits are lost.
        /// </summary>
        private void SetIfcExportDefaultConfiguration()
        {
            ModelFileName = SourceModel.Name;
            IfcExportConfiguration = IfcExportConfiguration.CreateDefaultConfiguration();
            // IFC export overrides
            IfcExportConfiguration.IFCVersion = IFCVersion.IFCCOBIE;
            IfcExportConfiguration.IFCFileType = IFCFileFormat.IfcZIP;
            IfcExportConfiguration.Export2DElements = true;
            IfcExportConfiguration.VisibleElementsOfCurrentView = true;
            IfcExportConfiguration.ExportRoomsInView  = true;
            IfcExportConfiguration.ExportInternalRevitPropertySets = true;
            IfcExportConfiguration.ExportIFCCommonPropertySets = true;
            IfcExportConfiguration.UseActiveViewGeometry = true;
            IfcExportConfiguration.IncludeSiteElevation = true;
            IfcExportConfiguration.StoreIFCGUID = false;
        }

        protected override void OpenIfcSettingsView()
        {
            // The dialog edits the current configuration. Only an accepted dialog replaces it;
            // cancelling keeps the old one.
            var viewModel = new PublishIfcSettingsViewModel(IfcExportConfiguration, activeDocument);
            if (DisplayModalView<PublishIfcSettingsWindow>(viewModel))
            {
                IfcExportConfiguration = viewModel.IfcExportConfiguration;
            }
        }

        /// <summary>
        /// Produces a result in both outcomes, never throwing. On failure the error is logged
        /// through the publish context and the export folder is removed.
        /// </summary>
        public IfcPublishResult ExportIfc(JalsaBexPublishContext publishContext)
        {
            ILogger logger = publishContext.Logger;

            PublishableIfc publishableIfc = null;

            try
            {
                // Assigned before the export so the catch block can find the folder to delete. If
                // this call itself throws, the value stays null and nothing is deleted.
                publishableIfc = ToPublishableIfc(publishContext);
                IfcFileInfo ifcFileInfo = publishableIfc.IfcFileInfo;

                var sw = Stopwatch.StartNew();

                // Failures are returned as a list rather than thrown, so they are only logged and
                // the result still counts as a success.
                IList<string> failures = IfcExportHelpers.ExportDocument(uiApplication, ifcFileInfo.IfcExportDirectory, ifcFileInfo.IfcFileName, IfcExportConfiguration, SelectedView.View.Id, AreExportWarningsSuppressed);

                // Log IFC export failures
                LogIfcExportFailures(logger, failures);

                sw.Stop();
                logger.Info($"Ifc file {ifcFileInfo.IfcFileName}: Processed in {sw.Elapsed.TotalSeconds:F}s");
                return new IfcPublishResult(publishableIfc);
            }
            catch (Exception ex)
            {
                var ifcPublishResult = new IfcPublishResult(publishableIfc);
                ifcPublishResult.SetError(ex);

                publishContext.LogIfcExportError(ifcPublishResult);

                if (publishableIfc != null)
                {
                    // Removes the whole directory that holds the IFC file, including anything else
                    // in it.
                    FolderUtils.TryDelete(Path.GetDirectoryName(publishableIfc.IfcFileInfo.IfcFileFullPath), recursive: true);
                }

                return ifcPublishResult;
            }
        }

        public override IfcSetupUpdatedEventArgs GetIfcSetupUpdatedEventArgs()
        {
            string status = Resources.PublishWindow_Label_Summary_Status_Disabled;
            string reasonMessage = null;

            // Validate the selected view
            if (SelectedView == null)
            {
                // A null selection means the view was not found. A selection whose View is null
                // (the "None" entry) means no view was chosen.
                reasonMessage = Resources.PublishWindow_Label_Summary_IfcWillNotBePublished_BecauseViewNotFound;
            }
            else if (SelectedView.View == null)
            {
                reasonMessage = Resources.PublishWindow_Label_Summary_IfcWillNotBePublished_BecauseNoViewSelected;
            }
            // Validate based on upload mode
            if (UploadMode == IfcUploadOption.NewModel)
            {
                // For a new model, the status only turns positive when the view check gave no
                // reason.
                if (reasonMessage == null)
                {
                    status = Resources.PublishWindow_Label_Summary_IfcNewModelWillBePublished;
                }
            }
            else if (UploadMode == IfcUploadOption.NewRevision)
            {
                if (SelectedModelSummary == null)
                {
                    // A missing target model overrides any view reason. For example, with "None"
                    // selected and no model chosen, the reason reported is the missing model.
                    reasonMessage = Resources.PublishWindow_Label_Summary_IfcRevisionWillNotBePublished_BecauseNoModelSelected;
                }
                else if (reasonMessage == null)
                {
                    status = Resources.PublishWindow_Label_Summary_IfcRevisionWillBePublished;
                }
            }

            // Any other upload mode keeps the disabled status, with only the view reason, if there
            // is one.
            return new IfcSetupUpdatedEventArgs(status, reasonMessage);
        }

        private void UpdateActivePhase()
        {
            // Retrieve ActivePhase Id from selected view
            ElementId activePhaseId = SelectedView?.View?.get_Parameter(BuiltInParameter.VIEW_PHASE)?.AsElementId();

            // Validate the phase has the correct attributes. If not, set it to invalid phase Id
            if (activePhaseId != null && !new IfcPhaseAttributes(activePhaseId, activeDocument).Validate())
            {
                // A phase that fails validation is treated the same as having no phase.
                activePhaseId = null;
            }

            // Stores InvalidElementId whenever no usable phase was found.
            IfcExportConfiguration.ActivePhaseId = activePhaseId ?? ElementId.InvalidElementId;
        }
    }
}
