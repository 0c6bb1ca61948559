/*
 * Backs the dialog where the user picks Revit sheets, file sets and a vector or raster export
 * format for a publish setup. The public constructor loads the supported sheets and the file sets.
 * It then restores a previous setup onto them by Id, attaches each sheet's stored file-set Ids and
 * computes each sheet's association flag. That flag has to be recomputed through
 * RefreshAllSheetsToFileSetAssociationStatuses whenever the file-set selection changes. The OK
 * command may stop at a warning dialog before closing, and BuildSheetsSetupModel reads the checked
 * sheets, selected file sets and format into a new PublishSheetsSetupModel.
 */
using PriraTix.JalsaBex.Addins.Autodesk.Revit.Models;
using PriraTix.JalsaBex.Addins.Autodesk.Revit.SheetsHandling;
using JalsaBex.Common.WebAPI.Models.Model.v3.Project;
using Autodesk.Revit.DB;
using PriraTix.JalsaBex.Addins.Common.PresentationUtils;
using PriraTix.JalsaBex.Addins.Common.Utils;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using PriraTix.ComponentModel.Annotations.Extensions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using PriraTix.JalsaBex.Addins.Autodesk.Revit;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.ViewModels
{
    public class SheetsSetupViewModel: ViewModel
    {
        /// <summary>
        /// Unsorted source list of every sheet row; check state lives on each SheetViewModel, and
        /// the Check/Uncheck commands and BuildSheetsSetupModel all walk this list.
        /// </summary>
        private List<SheetViewModel> AllSheets { get; }
        public List<FileSetPropertyModel> AllFileSets { get; }
        /// <summary>
        /// Backing field read directly by RefreshAllSheetsToFileSetAssociationStatuses, so
        /// replacing the collection through the setter takes effect there on the next refresh.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<FileSetPropertyModel> selectedFileSets = new();
        private SheetRenderMode selectedSheetFormat;
        public System.Collections.ObjectModel.ObservableCollection<FileSetPropertyModel> SelectedFileSets
        {
            get => selectedFileSets;
            set
            {
                // Equals here compares collection references, so assigning the same instance
                // raises no notification, while a new collection with identical items still does.
                if (Equals(value, selectedFileSets)) return;
                selectedFileSets = value;
                NotifyOfPropertyChange(() => SelectedFileSets);
            }
        }
        public ICollectionView AllSheetsView { get; }
        public Dictionary<SheetRenderMode, string> ExportFormats { get; }

        public SheetRenderMode SelectedSheetFormat
        {
            get => selectedSheetFormat;
            set
            {
                if (value == selectedSheetFormat)
                {
                    return;
                }

                selectedSheetFormat = value;
                NotifyOfPropertyChange(() => SelectedSheetFormat);
            }
        }

        public ICommand CheckAllSheetsCommand { get; }
        public ICommand UncheckAllSheetsCommand { get; }
        public ICommand OkCommand { get; }
        public ICommand CancelCommand { get; }

        /// <summary>
        /// Shared setup run first by the other constructors: commands, the two export formats with
        /// their display names, and Vector as the default format that the public constructor later
        /// overrides.
        /// </summary>
        private SheetsSetupViewModel()
        {
            CheckAllSheetsCommand = new RelayCommand(CheckAllSheets);
            UncheckAllSheetsCommand = new RelayCommand(UncheckAllSheets);
            OkCommand = new RelayCommand(ValidateChoicesAndClose);
            // Cancel never shows the file-set warning; it only closes with a false result.
            CancelCommand = new RelayCommand(() => { DialogResult = false; });
            ExportFormats = new Dictionary<SheetRenderMode, string>
            {
                { SheetRenderMode.Vector, SheetRenderMode.Vector.DisplayName() },
                { SheetRenderMode.Raster, SheetRenderMode.Raster.DisplayName() },
            };
            SelectedSheetFormat = SheetRenderMode.Vector;
        }

        /// <summary>
        /// Protected constructor for the creation of the most simple ViewModel possible.
        /// Gives the ability to override the SheetsSetupViewModel, without having to inherit also from the constructors that might need our environment, for example.
        /// </summary>
        /// <param name="sheetsList">A list of Sheet</param>
        protected SheetsSetupViewModel(IEnumerable<SheetViewModel> sheetsList, IEnumerable<FileSetPropertyModel> fileSetsList): this()
        {
            AllSheets = sheetsList.ToList();
            AllFileSets = fileSetsList.ToList();
            // The view is sorted by SheetNumber ascending for display only; AllSheets keeps the
            // input order, which BuildSheetsSetupModel also uses.
            var cvs = new CollectionViewSource { Source = AllSheets };
            cvs.SortDescriptions.Add(new SortDescription(nameof(SheetViewModel.SheetNumber), ListSortDirection.Ascending));
            AllSheetsView = cvs.View;
        }

        public SheetsSetupViewModel(Document document, PublishSheetsSetupModel sheetSetupToEdit, IList<ProjectFileSetDetails> fileSetDetails,IList<Project2DSheetSummary> sheetSummaryWithFileSetsList) : 
            this(SheetUtils.GetAllSupportedSheets(document, true), ConvertToPropertyModel(fileSetDetails))
        {
            // Overrides the Vector default set by the private constructor with the saved format.
            SelectedSheetFormat = sheetSetupToEdit.RenderMode;
            foreach (var selectedFileSetPropertyModel in sheetSetupToEdit.SelectedFileSets)
            {
                // Saved file sets are mapped onto the instances in AllFileSets by Id, so the
                // selection holds the same objects the list shows; Ids no longer present are
                // dropped without error.
                var matchingFileSetModel = AllFileSets.FirstOrDefault(fileSetPropertyModel => fileSetPropertyModel.Id.Equals(selectedFileSetPropertyModel.Id));
                if (matchingFileSetModel != null)
                {
                    SelectedFileSets.Add(matchingFileSetModel);
                }
            }

            foreach (var selectedSheetModel in sheetSetupToEdit.SelectedSheets)
            {
                // Sheets are matched by element Id; saved sheets absent from the current document
                // are skipped, and unmatched rows are left as created.
                var matchingSheetModel = AllSheets.FirstOrDefault(svm => svm.Sheet.Id.Equals(selectedSheetModel.Sheet.Id));
                if (matchingSheetModel != null)
                {
                    matchingSheetModel.IsChecked = true;
                }
            }

            foreach (SheetViewModel sheetViewModel in AllSheets)
            {
                // Stored associations are matched by UniqueId; a sheet without a summary gets an
                // empty list, so its association flag will be false.
                var matchingSheetSummary = sheetSummaryWithFileSetsList.FirstOrDefault(sheetSummary =>
                    sheetSummary.UniqueId == sheetViewModel.Sheet.UniqueId);
                sheetViewModel.AssociatedFileSets = matchingSheetSummary?.FileSets.ToList() ?? new List<int>();
            }

            // Must run last, after both the selected file sets and every sheet's
            // AssociatedFileSets are filled in.
            RefreshAllSheetsToFileSetAssociationStatuses();
        }

        private static List<FileSetPropertyModel> ConvertToPropertyModel(IList<ProjectFileSetDetails> fileSetDetailsList)
        {
            // Every file set starts unchecked; selection is carried by SelectedFileSets instead.
            return fileSetDetailsList.Select(fileSetDetails => new FileSetPropertyModel
            {
                Id = fileSetDetails.Id,
                Name = fileSetDetails.Name,
                IsChecked = false
            }).ToList();
        }

        private void UncheckAllSheets()
        {
            AllSheets.ForEach(s => { s.IsChecked = false; });
        }

        private void CheckAllSheets()
        {
            AllSheets.ForEach(s => { s.IsChecked = true; });
        }

        /// <summary>
        /// Checked sheets come out in AllSheets order, not the sorted view's order.
        /// </summary>
        public PublishSheetsSetupModel BuildSheetsSetupModel()
        {
            return new PublishSheetsSetupModel
            {
                SelectedSheets = AllSheets.Where(s => s.IsChecked).ToList(),
                SelectedFileSets = SelectedFileSets.ToList(),
                RenderMode = SelectedSheetFormat
            };
        }

        /// <summary>
        /// Refreshes what SheetViewModels in the SheetsSetupView window are displayed in Magenta (
        /// which means that the sheet's currently stored association statuses do not match the selected
        /// set of file sets). Call this method to refresh the display of sheets after toggling the check status of
        /// selected file sets.
        /// </summary>
        public void RefreshAllSheetsToFileSetAssociationStatuses()
        {
            foreach (SheetViewModel sheetViewModel in AllSheets)
            {
                // True when at least one stored file-set Id of the sheet is among the selected
                // file sets. Example: stored {3, 7} with file set 7 selected gives true; an empty
                // stored list or an empty selection gives false.
                sheetViewModel.SheetExistingAssociationsMatchesCurrentFileSets =
                    sheetViewModel.AssociatedFileSets.Any(associatedId => selectedFileSets.Any(sfs => sfs.Id == associatedId));
            }
        }

        private void ValidateChoicesAndClose() 
        {
            // The warning is skipped once the ignore flag exists in the registry; otherwise the
            // modal decides whether the dialog closes.
            if (ShouldFileSetsWarningModalBeInvoked() && !IsIgnoringFileSetsAssociationWarnings())
            {
                ShowFileSetsWarningModal();
                return;
            }

            // Reached when no checked sheet has a matching association, when nothing is checked or
            // selected, or when warnings are being ignored.
            DialogResult = true;
        }

        /// <summary>
        /// Determine if the modal that displays file sets association warnings should be invoked. This is determined by whether or not
        /// something has been selected in both the file set list and in the sheets list, and whether or not any of the selected sheets has
        /// prior file set associations that will be replaced if this file sets config is persisted to the database.
        /// </summary>
        /// <returns>True if the file sets association is to be invoked. False otherwise.</returns>
        private bool ShouldFileSetsWarningModalBeInvoked()
        {
            var selectedSheets = AllSheets.Where(sheet => sheet.IsChecked).ToList();
            var allSelectedFileSets = SelectedFileSets.ToList();

            // With no checked sheet or no selected file set there is nothing to replace, so no
            // warning.
            if (!selectedSheets.Any() || !allSelectedFileSets.Any())
            {
                return false;
            }

            return selectedSheets.Any(selectedSheet => selectedSheet.SheetExistingAssociationsMatchesCurrentFileSets);
        }

        private static bool IsIgnoringFileSetsAssociationWarnings()
        {
            // Only the presence of the registry value counts, not what it holds.
            return RegistryHelper.GetValue(RegistryValueKeys.IgnoringFileSetsAssociationWarnings) != null;
        }

        private static void SaveIgnoringFileSetsAssociationWarnings()
        {
            RegistryHelper.SetValue(RegistryValueKeys.IgnoringFileSetsAssociationWarnings, true);
        }

        private void ShowFileSetsWarningModal()
        {
            CustomTaskDialog fileSetsWarningModal = CreateFileSetsWarningModal();

            string selectedButton = fileSetsWarningModal.ShowDialog(OwnerView);
            // The "do not show again" choice is saved whichever button was pressed, including
            // Cancel.
            if (fileSetsWarningModal.IsVerificationChecked)
            {
                SaveIgnoringFileSetsAssociationWarnings();
            }
            // Only the Replace button closes the dialog with a true result; any other outcome
            // leaves the setup dialog open for further edits.
            if (selectedButton == Resources.SheetsSetupViewModel_FileSetsWarningModal_Replace)
            {
                DialogResult = true;
            }
        }

        private static CustomTaskDialog CreateFileSetsWarningModal()
        {
            CustomTaskDialog customTaskDialog = new()
            {
                CanCancelDialog = true,
                ContainsHyperlinks = true,
                Content = "<a href=\"" + Resources.SheetsSetupViewModel_FileSetsWarningModal_LearnMoreLink + "\">" + Resources.SheetsSetupViewModel_FileSetsWarningModal_LearnMore + "</a>",
                MainInstruction = Resources.SheetsSetupViewModel_FileSetsWarningModal_MainInstruction,
                TaskDialogType = TaskDialogType.Warning,
                Title = Resources.SheetsSetupViewModel_FileSetsWarningModal_Warning,
                VerificationText = Resources.SheetsSetupViewModel_FileSetsWarningModal_VerificationText
            };

            customTaskDialog.AddButton(Resources.SheetsSetupViewModel_FileSetsWarningModal_Cancel, false);
            customTaskDialog.AddButton(Resources.SheetsSetupViewModel_FileSetsWarningModal_Replace, true);
            // Called after both buttons are added, so the built dialog includes them.
            customTaskDialog.Build();

            return customTaskDialog;
        }
    }
}
