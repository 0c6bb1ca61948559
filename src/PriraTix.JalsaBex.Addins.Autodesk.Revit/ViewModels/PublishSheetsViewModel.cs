/*
 * Drives publishing Revit sheets as PDFs. It holds the user's sheet and file-set selection in
 * PublishSheetsSetup, prints the selected sheets to PDF files, uploads each file with its
 * sheet-instance metadata, and replaces file-set links on published sheets. Each change to the
 * selection goes through OnSheetsSetupUpdated, which recomputes CanPublish and raises
 * SheetsSetupUpdated. Publish reads the PDF that ExportSheets wrote and deletes it afterwards, so
 * a printed sheet can be uploaded only once. PublishSheetFileSetAssociations applies the current
 * file-set selection to whatever sheet ids it is given.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PriraTix.JalsaBex.Addins.Autodesk.Revit.Models;
using PriraTix.JalsaBex.Addins.Autodesk.Revit.PdfPrinting;
using PriraTix.JalsaBex.Addins.Autodesk.Revit.SheetsHandling;
using PriraTix.JalsaBex.Addins.Autodesk.Revit.Views;
using PriraTix.JalsaBex.Addins.Common;
using PriraTix.JalsaBex.Addins.Common.Extensions;
using PriraTix.JalsaBex.Addins.Common.Logging;
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.Models.Publishing;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Common.Utils;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using JalsaBex.Common.IO;
using JalsaBex.Common.WebAPI.Models.Model.v2;
using JalsaBex.Common.WebAPI.Models.Model.v3.Project;
using Marvin.JsonPatch;
using Marvin.JsonPatch.Operations;
using Project2DSheetSummary = JalsaBex.Common.WebAPI.Models.Model.v2.Project2DSheetSummary;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.ViewModels
{
    public class PublishSheetsViewModel : ViewModel
    {
        private const string PDF_PRINTER_INSTALLER_DOWNLOAD_URL = @"https://downloads.example/addins/pdf-printer-installer.exe";

        /// <summary>
        /// Static, so one value is shared by every instance. OpenSheetsSetupCommand's can-execute
        /// predicate reads it, and OpenSheetsSetupView clears it while the setup window is in use.
        /// </summary>
        public static bool EnableModifySetupButton { get; set; }

        private readonly JalsaBexApiClient apiClient;
        private readonly ProjectApiContext apiContext;
        private readonly UIDocument uiDocument;
        private readonly Document document;

        private PublishSheetsSetupModel publishSheetsSetup;
        private PdfPrinterInstallationInfo pdfPrinterInstallationInfo;

        public event EventHandler<SheetsSetupUpdatedEventArgs> SheetsSetupUpdated;

        public bool CanPublish { get; private set; }

        public PublishSheetsSetupModel PublishSheetsSetup
        {
            get => publishSheetsSetup;
            // Assigning a new model also recomputes CanPublish and notifies SheetsSetupUpdated
            // subscribers. An equal value returns early, so neither happens.
            private set
            {
                if (Equals(value, publishSheetsSetup)) return;
                publishSheetsSetup = value;
                NotifyOfPropertyChange(() => PublishSheetsSetup);

                OnSheetsSetupUpdated();
            }
        }

        public PdfPrinterInstallationInfo PdfPrinterInstallationInfo
        {
            get => pdfPrinterInstallationInfo;
            private set => this.SetProperty(ref pdfPrinterInstallationInfo, value);
        }

        public ICommand OpenSheetsSetupCommand { get; }
        public ICommand DownloadPdfPrinterCommand { get; }
        public ICommand CheckPdfPrinterInstalledCommand { get; }

        public PublishSheetsViewModel(JalsaBexApiClient apiClient, ProjectApiContext apiContext, UIDocument uiDocument)
        {
            this.apiClient = apiClient;
            this.apiContext = apiContext;
            this.uiDocument = uiDocument;
            document = uiDocument.Document;

            // The predicate ignores its parameter and reads only the static flag, so any instance
            // clearing it disables this command everywhere.
            OpenSheetsSetupCommand = new RelayCommand(async () => await OpenSheetsSetupView(), parameter => EnableModifySetupButton);
            DownloadPdfPrinterCommand = new RelayCommand(DownloadPdfPrinter);
            CheckPdfPrinterInstalledCommand = new RelayCommand(CheckPdfPrinterInstalled);

            // No handler can be attached while the constructor runs, so this assignment mainly
            // initialises CanPublish from the empty setup.
            PublishSheetsSetup = new PublishSheetsSetupModel();
            CheckPdfPrinterInstalled();
        }

        private void CheckPdfPrinterInstalled()
        {
            // This is also bound to a command, so the user can refresh the status after installing
            // the printer without reopening the window.
            PdfPrinterInstallationInfo = SheetsPdfPrinter.GetPdfPrinterInstallationInfo();
        }

        private static void DownloadPdfPrinter()
        {
            // With shell execute, the constant is handed to the shell's default handler rather
            // than launched as an executable path.
            Process.Start(new ProcessStartInfo
            {
                FileName = PDF_PRINTER_INSTALLER_DOWNLOAD_URL,
                UseShellExecute = true // Opens file using shell
            });
        }

        private async Task OpenSheetsSetupView()
        {
            // Cleared first, so the command reports it cannot execute while sheets and file sets
            // are loaded and the modal window is open. Both the early return and the finally block
            // restore it.
            EnableModifySetupButton = false;

            if (!pdfPrinterInstallationInfo.IsInstalled)
            {
                OnShowMessage(new ShowMessageEventArgs(Resources.PublishWindow_WarningMessage_PdfPrinterIsNotInstalled, "Telrevex Konekt", MessageType.Warning, MessageButton.OK, 200));
                EnableModifySetupButton = true;
                return;
            }
            try
            {
                // Both lists are fetched from the API before the window is built, so a network
                // failure reaches the catch below and no window opens.
                var projectSheets = await apiClient.GetSheetsWithFileSetAssociations(apiContext);
                var projectFileSets = await apiClient.GetFileSets(apiContext);

                var sheetsSetupViewModel = new SheetsSetupViewModel(document, PublishSheetsSetup, projectFileSets, projectSheets);
                var diagnosticsResult = DisplayModalView<PublishSheetsSetupWindow>(sheetsSetupViewModel);
                // Only a true result from the modal window replaces the setup. Because the setter
                // raises SheetsSetupUpdated, cancelling leaves the previous selection and raises
                // no event.
                if (diagnosticsResult)
                {
                    PublishSheetsSetup = sheetsSetupViewModel.BuildSheetsSetupModel();
                }
            }
            catch (Exception ex)
            {
                DisplayUnhandledException(Resources.Error_Unexpected, ex);
            }
            finally
            {
                EnableModifySetupButton = true;
            }
        }

        public void SetSelectedSheets(List<SheetViewModel> selectedSheets)
        {
            // This mutates the existing model, so the setter's equality check would not fire. The
            // update is raised explicitly instead.
            PublishSheetsSetup.SelectedSheets = selectedSheets;
            OnSheetsSetupUpdated();
        }

        public void SetSelectedFileSets(List<FileSetPropertyModel> selectedFileSets)
        {
            // Each returned item has IsChecked set to true, so the stored selection always reads
            // as checked whatever the caller passed.
            PublishSheetsSetup.SelectedFileSets = selectedFileSets.Select(selectedFileSet =>
            {
                selectedFileSet.IsChecked = true;
                return selectedFileSet;
            }).ToList();
            OnSheetsSetupUpdated();
        }

        private void OnSheetsSetupUpdated()
        {
            var sheetsSetupUpdatedEventArgs = new SheetsSetupUpdatedEventArgs(PublishSheetsSetup);
            // Set before handlers run, so handlers that read CanPublish see the value for this
            // setup.
            CanPublish = sheetsSetupUpdatedEventArgs.UpdatedSetup.HasAnySheetSelected;
            SheetsSetupUpdated?.Invoke(this, sheetsSetupUpdatedEventArgs);
        }

        public List<PrintedSheetInfo> ExportSheets(JalsaBexPublishContext publishContext)
        {
            var logger = publishContext.Logger;
            var printedSheets = new List<PrintedSheetInfo>();

            var totalStopwatch = Stopwatch.StartNew();

            // A single printer is created for the whole run and reused for every sheet. It is
            // disposed after the loop and the summary log.
            using (var sheetsPdfPrinter = SheetsPdfPrinter.CreateDefault(document))
            {
                foreach (var sheetModel in PublishSheetsSetup.SelectedSheets)
                {
                    // A failed sheet is still added to the result with its error. One bad sheet
                    // therefore does not stop the others, and the caller can see it.
                    var printedSheetInfo = new PrintedSheetInfo(sheetModel);
                    try
                    {
                        var stopWatch = Stopwatch.StartNew();

                        logger.Info($"{sheetModel.DisplayName}: processing started");

                        // Printing needs a modifiable transaction
                        using (var transaction = document.StartTransaction("JalsaBex Print Sheet"))
                        {
                            sheetsPdfPrinter.PrintSheet(printedSheetInfo);
                        }

                        stopWatch.Stop();
                        logger.Info($"Sheet {sheetModel.DisplayName}: Printed in {stopWatch.Elapsed.TotalSeconds:F}s");

                        stopWatch.Restart();
                        // Example: if the converter returns no instances and reports viewport
                        // rotation, this throws. The catch then records the error and deletes the
                        // sheet's PDF. With no instances and no rotation, the sheet is kept with
                        // an empty instance list.
                        PopulateSheetInstance(sheetModel, out var hasRotation);

                        printedSheets.Add(printedSheetInfo);

                        stopWatch.Stop();
                        logger.Info($"Sheet {sheetModel.DisplayName}: instance(s) populated in {stopWatch.Elapsed.TotalSeconds:F}s{Environment.NewLine}");

                        // This is reached only when rotation was reported and some instances were
                        // still returned. The sheet stays publishable but is flagged for the
                        // caller.
                        if (hasRotation)
                        {
                            logger.Info($"Sheet {sheetModel.DisplayName}: Contains instance with rotation, these instances were excluded");
                            printedSheetInfo.HasInstanceRotation = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        printedSheetInfo.SetError(ex);
                        printedSheets.Add(printedSheetInfo);

                        LogPrintedSheetInfoError(logger, printedSheetInfo);
                        // Removes any PDF already written for the failed sheet, so it is not left
                        // on disk or uploaded later.
                        FileUtils.TryDelete(printedSheetInfo.PdfFilePath);
                    }
                }

                totalStopwatch.Stop();
                logger.Info($"Processed {printedSheets.Count} sheets in {totalStopwatch.Elapsed}{Environment.NewLine}");

                return printedSheets;
            }
        }

        /// <summary>
        /// Precondition: the sheet must already carry an error, otherwise this throws. When an
        /// exception is stored, a title line and the exception are logged. Otherwise only the
        /// stored error message is logged.
        /// </summary>
        private static void LogPrintedSheetInfoError(ILogger logger, PrintedSheetInfo sheetInfo)
        {
            if (!sheetInfo.HasError)
                throw new ArgumentException($"Expected {nameof(sheetInfo)} to contain an error before logging.", nameof(sheetInfo));

            var title = $"Could not print sheet {sheetInfo.SheetViewModel.DisplayName}:";
            if (sheetInfo.Exception != null)
            {
                logger.Error(title);
                logger.Exception(sheetInfo.Exception);
                return;
            }

            logger.Error(sheetInfo.ErrorMessage);
        }

        private void PopulateSheetInstance(SheetViewModel sheetVm, out bool hasRotation)
        {
            // The converter works on the sheet's view through the active UI document. Its
            // instances are stored on the sheet view model, and Publish sends them later as
            // metadata.
            var sheetCoordinateConverter = new SheetCoordinateConverter(uiDocument, sheetVm.Sheet);
            sheetVm.SheetInstances = sheetCoordinateConverter.GetSheetInstances();
            if (sheetVm.SheetInstances.Count == 0 && sheetCoordinateConverter.HasViewportRotation)
            {
                throw new InvalidOperationException(Resources.Error_Publish_Sheets_OnlyOneInstanceWithRotation);
            }

            hasRotation = sheetCoordinateConverter.HasViewportRotation;
        }

        public async Task<Project2DSheetSummary> Publish(PrintedSheetInfo printedSheet, JalsaBexPublishContext publishContext)
        {
            // If the upload fails, this empty summary is returned instead of null, and the error
            // is recorded on the printed sheet.
            var publishedSheet = new Project2DSheetSummary();
            try
            {
                using (var pdfStream = File.OpenRead(printedSheet.PdfFilePath))
                {
                    var sheetVm = printedSheet.SheetViewModel;
                    var sheetMetadata = new Project2DSheetInput
                    {
                        Name = sheetVm.DisplayName,
                        UniqueId = sheetVm.Sheet.UniqueId,
                        Instances = sheetVm.SheetInstances,
                    };

                    // The API takes a list, but exactly one metadata entry is sent, matching the
                    // single PDF stream.
                    publishedSheet = await UploadSheetAsync(new List<Project2DSheetInput> { sheetMetadata }, pdfStream);
                }
            }
            catch (Exception ex)
            {
                printedSheet.SetError(ex);
                LogPrintedSheetInfoError(publishContext.Logger, printedSheet);
            }
            finally
            {
                // Runs after the using block has closed the stream, so the file is no longer open
                // when it is deleted. It runs on success and on failure.
                FileUtils.TryDelete(printedSheet.PdfFilePath);
            }

            return publishedSheet;
        }

        private async Task<Project2DSheetSummary> UploadSheetAsync(List<Project2DSheetInput> sheetsMetadata, Stream sheetFileStream)
        {
            return await apiClient.UploadSheet2DAsync(apiContext, sheetsMetadata, sheetFileStream);
        }

        public async Task PublishSheetFileSetAssociations(IEnumerable<int> publishedSheetIds)
        {
            // One id list is built and reused for every sheet. An empty selection therefore
            // replaces each sheet's file sets with an empty list.
            var fileSetIds = PublishSheetsSetup.SelectedFileSets.Select(fileSetPropertyModel => fileSetPropertyModel.Id).ToList();
            // Sheets are processed one after another, each with its own revision lookup and API
            // call. A failure stops the loop, and the sheets before it keep their new
            // associations.
            foreach (var sheetId in publishedSheetIds)
            {
                var patchOperations = new JsonPatchDocument<ProjectSheetRevisionsAssociationPatch>();
                var associationInput =
                    new ProjectSheetRevisionsAssociationInput
                    {
                        RevisionId = await GetMostRecentSheetRevisionId(sheetId),
                        Operations = new List<Operation<ProjectSheetRevisionsAssociationPatch>>()
                    };
                // A JSON Patch replace operation on FileSets is generated here. Its operations are
                // then copied into the association input, which carries them to the API. Example:
                // sheet ids 10 and 11 with file sets 4 and 7 give two requests, each setting
                // FileSets to [4, 7] on that sheet's chosen revision.
                patchOperations.Replace(p => p.FileSets, fileSetIds);
                associationInput.Operations.AddRange(patchOperations.Operations);
                var patchInput =
                    new ProjectSheetRevisionsPatchInput
                    {
                        Associations = new List<ProjectSheetRevisionsAssociationInput> { associationInput }
                    };
                await apiClient.ReplaceSheetFileSetAssociations(apiContext, sheetId, patchInput);
            }
        }

        private async Task<int> GetMostRecentSheetRevisionId(int sheetId)
        {
            var sheetRevisions = await apiClient.GetSheetRevisions(sheetId, apiContext);
            // The revision with the highest Id is taken as the most recent. Example: Ids 3, 9 and
            // 5 give 9, and a sheet with no revisions gives 0.
            var mostRecentSheetRevision = sheetRevisions.OrderByDescending(sheetRevision => sheetRevision.Id).FirstOrDefault();
            return mostRecentSheetRevision?.Id ?? 0;
        }
    }
}
