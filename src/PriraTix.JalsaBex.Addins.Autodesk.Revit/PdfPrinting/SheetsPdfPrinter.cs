/*
 * Turns one Revit sheet at a time into a PDF through a novaPDF printer driven by its COM API.
 * CreateDefault builds a printer with the resolved printer name and a configured wait timeout; the
 * first PrintSheet call creates a temporary Nova profile that writes into the temp folder, then
 * each call names the output file, applies Revit print parameters, prints the sheet and waits for
 * the Nova file-saved event. The printer name and the Revit print manager setup are cached in
 * static fields, so every instance in the process shares them. Dispose deletes the temporary
 * profile.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using PriraTix.JalsaBex.Addins.Autodesk.Revit.PdfPrinting.Nova;
using PriraTix.JalsaBex.Addins.Autodesk.Revit.Models;
using PriraTix.JalsaBex.Addins.Autodesk.Revit.Utils;
using PriraTix.JalsaBex.Addins.Common.Views.Controls;
using JalsaBex.Common.AppConfiguration;
using JalsaBex.Common.Guards;
using JalsaBex.Common.IO;
using ApplicationException = Autodesk.Revit.Exceptions.ApplicationException;
using Process = System.Diagnostics.Process;
using AggregateException = System.AggregateException;
using DockablePane = Autodesk.Revit.UI.DockablePane;
using BuiltInDockablePanes = Autodesk.Revit.UI.DockablePanes.BuiltInDockablePanes;
using COMException = System.Runtime.InteropServices.COMException;
using PrinterSettings = System.Drawing.Printing.PrinterSettings;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.PdfPrinting
{
    /// <summary>
    /// As per revit docs, the <see cref="PrintManager.SubmitPrint(ViewSheet)"/> and <see cref="Document.Print"/> does have module constraints
    /// So this class is aimed to plugin into them transparently, while managing all the printing 
    /// settings required for this particular addin (modifying Revit print settings, PDF printer registry config, default printer etc).
    /// Submit(...) only takes one sheet as argument, this class only exists to handle the slightly less performant
    /// boilerplate code required, the fastest path to convert sheets to pdf is submiting ALL selected sheets/viewsSets 
    /// in one single request with document.Print(...) as seen here in the Revit typescript:
    /// https://thebuildingcoder.typepad.com/blog/2015/06/print-all-the-sheets-specified-in-a-viewset.html#4
    /// Unfortunately we currently need to process one PDF Sheet at the time, because we need to associate 
    /// sheets/FileSets in the backend.
    /// Check this forum post about concurrency printing issues with Nova Pdf:  
    /// http://forums.autodesk.com/t5/revit-api/strange-problem-multiple-simultaneous-pdf-prints/td-p/5425396
    /// </summary>
    public sealed class SheetsPdfPrinter : IDisposable
    {
        private readonly Document document;
        private const string DEFAULT_PRINTER_NAME = "BIM Track PDF Printer";
        /// <summary>
        /// The two names below differ only in letter case; GetPrinterName matches the older
        /// spelling with a case-sensitive Equals and falls back to the newer one when no listed
        /// printer matches.
        /// </summary>
        private const string TELREVEX_KONEKT_PRINTER_NAME = "Telrevex Konekt PDF Printer";
        private const string TELREVEX_KONEKT_OLD_PRINTER_NAME = "Telrevex KONEKT PDF Printer";
        
        // 12.5 will be the start of large max files, not yet supported with NOVA PDF API
        // (12.3 limit, multiple custom page sizes poses a problem to NOVA PDF).
        private static readonly Version LatestPdfPrinterVersionAvailable = new Version(11, 9, 423, 0);

        /// <summary>
        /// Id of the temporary Nova profile; stays null until InitializeNovaProfile adds it, which
        /// is what TryDeleteTemporaryProfile checks before deleting.
        /// </summary>
        private string currentProfileId;
        /// <summary>
        /// Per instance, unlike the static print manager flags below, so each new printer object
        /// builds its own Nova profile.
        /// </summary>
        private bool isInitialized;
        /// <summary>
        /// Set together with _revitPrintManagerInitializedDocument once InitializeRevitPrintManager
        /// has selected the PDF driver; a call for a different document runs the setup again.
        /// </summary>
        private static bool _isRevitPrintManagerInitialized;
        private static Document _revitPrintManagerInitializedDocument;
        /// <summary>
        /// Cached result of GetPrinterName; nothing in this class clears it, so printers added or
        /// removed later in the process are not seen.
        /// </summary>
        private static string _ourPdfPrinterName = null;
        /// <summary>
        /// Keyed by API major version, the same key NovaPdfOptionsWrapperFactory uses, so 9, 10 and
        /// 11 are the only versions that get both a wrapper and a key.
        /// </summary>
        private readonly Dictionary<int, string> novaPdfApiLicenceKeysByVersion = new Dictionary<int, string>
        {
            //These are NOVA API Licence Keys for https://www.novapdf.com/download/sdk.html (TEST ONLY)
            //https://www.novapdf.com/msdk/api/index.html
            { 9, "<NOVAPDF_API_V9_LICENSE_KEY>" },
            { 10, "<NOVAPDF_API_V10_LICENSE_KEY>" },
            { 11, "<NOVAPDF_API_V11_LICENSE_KEY>" }
        };
        /// <summary>
        /// Built in InitializeNovaProfile and null before the first PrintSheet call.
        /// </summary>
        private IMyNovaPdfOptions novaOptions;
        private readonly string printerName;
        /// <summary>
        /// Milliseconds PrintSheet passes to WaitForNovaEvent for each sheet.
        /// </summary>
        private readonly int pdfWaitForFileTimeout;

        /// <summary>
        /// The timeout setting is in milliseconds and goes unchanged to WaitForNovaEvent; the
        /// printer name is whatever GetPrinterName has cached or resolves now.
        /// </summary>
        public static SheetsPdfPrinter CreateDefault(Document document)
        {
            // default timeout is 5 minutes
            var pdfWaitForFileTimeout = JalsaBexUserControl.JalsaBexConfiguration
                .AppSettings.Settings["pdfPrintingWaitForFileTimeout"].ValueAsInteger(300000);
            return new SheetsPdfPrinter(document, GetPrinterName(), pdfWaitForFileTimeout);
        }

        /// <summary>
        /// Private, so instances come from CreateDefault; no Nova or Revit setup happens here, it
        /// waits for the first PrintSheet.
        /// </summary>
        private SheetsPdfPrinter(Document document, string printerName, int pdfWaitForFileTimeout)
        {
            this.document = document;
            this.printerName = printerName;
            this.pdfWaitForFileTimeout = pdfWaitForFileTimeout;
        }

        /// <summary>
        /// Picks the printer name once per process: the first installed printer, in the order
        /// Windows lists them, that equals the configured name (ignoring case, defaulting to
        /// DEFAULT_PRINTER_NAME) or the older spelling (case-sensitive) wins. If neither is listed,
        /// the newer spelling is returned and cached even though that printer may not be installed
        /// either.
        /// </summary>
        public static string GetPrinterName()
        {
            if (_ourPdfPrinterName != null)
                return _ourPdfPrinterName;

            string jalsaBexPdfCreatorName = JalsaBexUserControl.JalsaBexConfiguration.AppSettings.Settings["pdfPrinterName"]?.Value ?? DEFAULT_PRINTER_NAME;

            //this a little kludgy since we have to search for two different generations of telrevex printer
            //but Konekt pdf printer is deprecated and will eventually be phased out
            foreach (string printerNameInPrinterList in PrinterSettings.InstalledPrinters)
            {
                if (printerNameInPrinterList.Equals(jalsaBexPdfCreatorName, StringComparison.InvariantCultureIgnoreCase))
                {
                    _ourPdfPrinterName = jalsaBexPdfCreatorName;
                    return _ourPdfPrinterName;
                }
                if (printerNameInPrinterList.Equals(TELREVEX_KONEKT_OLD_PRINTER_NAME))
                {
                    _ourPdfPrinterName = TELREVEX_KONEKT_OLD_PRINTER_NAME;
                    return _ourPdfPrinterName;
                }
            }

            _ourPdfPrinterName = TELREVEX_KONEKT_PRINTER_NAME;
            return _ourPdfPrinterName;
        }

        public static PdfPrinterInstallationInfo GetPdfPrinterInstallationInfo()
        {
            var pdfPrinterVersion = GetLatestPdfPrinterVersionInstalled();
            if (pdfPrinterVersion == null)
            {
                return PdfPrinterInstallationInfo.NotInstalled();
            }

            var printerNameToCheck = GetPrinterName();
            var pdfPrinterInstalled = PrinterSettings.InstalledPrinters.Cast<string>()
                .Any(a => a.Equals(printerNameToCheck, StringComparison.InvariantCultureIgnoreCase));
            
            return pdfPrinterInstalled
                ? PdfPrinterInstallationInfo.Installed(pdfPrinterVersion, pdfPrinterVersion < LatestPdfPrinterVersionAvailable)
                : PdfPrinterInstallationInfo.NotInstalled();
        }

        /// <summary>
        /// Probes the COM classes newest first and returns a fixed version for the first one that
        /// constructs without a COMException, not a version read from the installation; null when
        /// none can be created.
        /// </summary>
        private static Version GetLatestPdfPrinterVersionInstalled()
        {
            if (ActionUtils.TestDoesNotThrow<COMException>(
                () => new novapiLib11.NovaPdfOptions11Class()))
            {
                return new Version(11, 9, 423, 0);
            }

            if (ActionUtils.TestDoesNotThrow<COMException>(
                () => new novapiLib10.NovaPdfOptions10Class()))
            {
                return new Version(10, 9, 132, 0);
            }

            if (ActionUtils.TestDoesNotThrow<COMException>(
                () => new novapiLib90.NovaPdfOptions90Class()))
            {
                return new Version(9, 2, 234, 1);
            }

            return null;
        }

        /// <summary>
        /// isInitialized is set only after InitializeNovaProfile returns, so a setup that throws is
        /// attempted again on the next PrintSheet.
        /// </summary>
        private void Initialize()
        {
            if (isInitialized)
                return;

            InitializeNovaProfile();
            isInitialized = true;
        }

        private void InitializeNovaProfile()
        {
            // The same probe as the installation check chooses both the wrapper and the licence
            // key, so the two always agree on the major version.
            var novaPdfApiVersion = GetLatestPdfPrinterVersionInstalled();

            novaOptions = NovaPdfOptionsWrapperFactory.Build(novaPdfApiVersion);
            novaOptions.Initialize(printerName, GetNovaApiLicenceKey(novaPdfApiVersion));

            // Guid text starts with 8 hex digits, a hyphen and 4 more, so the first 15 characters
            // give names like JalsaBexTempProfile_1a2b3c4d-5e6f-7, keeping profiles from separate
            // printer instances apart.
            var tempProfileName = "JalsaBexTempProfile_" + Guid.NewGuid().ToString().Substring(0, 15);
            // Passes 1 for the public-profile flag; the returned id lands in currentProfileId so
            // later option changes and Dispose act on this profile.
            novaOptions.AddProfile(tempProfileName, 1, out currentProfileId);
            novaOptions.LoadProfile(currentProfileId);

            // Options and defaults customized for JalsaBex
            // NOPDFOPT_OUTPUTTOFILE = 101 -> Output to file
            novaOptions.SetOptionLong(101, 1);

            // NOPDFOPT_NOPROGRESS = 260 -> disable progress dialog
            novaOptions.SetOptionLong(260, 3);

            // NOPDFOPT_BINARYDIRECTORY = 103
            //  save file in a temp directory 
            novaOptions.SetOptionString(
                103/*destination directory*/,
                Path.GetTempPath());

            // NOPDFOPT_PATTERNSTART = 108
            // http://help.novapdf.com/onlinehelp/SDK.html#t=Options.htm 
            novaOptions.SetOptionLong(108, 3);

            // These option and action codes are passed as raw numbers; like the settings above,
            // they reach the stored profile only through the SaveProfile below.
            novaOptions.SetOptionBool(5, 0);
            novaOptions.SetOptionBool(160, 0);
            novaOptions.DisableActionType(6);

            // Options set since LoadProfile are saved before the profile is made active, the same
            // set-then-save order SetPdfOutputFilenameInActiveProfile repeats for each sheet.
            novaOptions.SaveProfile();
            novaOptions.SetActiveProfile(currentProfileId);
        }

        /// <summary>
        /// Looks up by major version only, so any 11.x resolves to the version 11 entry; an unknown
        /// major throws NovaProxyException.
        /// </summary>
        private string GetNovaApiLicenceKey(Version apiVersion)
        {
            if (novaPdfApiLicenceKeysByVersion.TryGetValue(apiVersion.Major, out var key))
                return key;

            throw new NovaProxyException($"Nova API Version: {apiVersion} not supported");
        }

        /// <summary>
        /// Prints one sheet synchronously: on return PdfFilePath names a file that exists,
        /// otherwise a PdfPrintException or an exception from the Nova or Revit calls is thrown.
        /// The sheet model must carry a Sheet and PaperSettings, which only its two-argument
        /// constructor sets.
        /// </summary>
        public void PrintSheet(PrintedSheetInfo printedSheetInfo)
        {
            ThrowIf.Argument.IsNull(() => printedSheetInfo);
            Initialize();

            var viewSetToPrint = new ViewSet();
            viewSetToPrint.Insert(printedSheetInfo.SheetViewModel.Sheet);

            // The file name is written into the profile and saved before Print runs, so this
            // sheet's job uses it rather than the previous sheet's.
            var outputFilename = GenerateOutputFilename(printedSheetInfo);
            SetPdfOutputFilenameInActiveProfile(outputFilename);

            ConfigureRevitPrintSettings(printedSheetInfo.SheetViewModel.PaperSettings);

            // Matches the directory InitializeNovaProfile gave option 103, the same
            // Path.GetTempPath(), so this combined path is where the file is expected.
            printedSheetInfo.PdfFilePath = Path.Combine(Path.GetTempPath(), outputFilename);

            // Registered before Print so that the WaitForNovaEvent after it has this event to wait
            // on.
            novaOptions.RegisterNovaEvent("NOVAPDF_EVENT_FILE_SAVED");
            RefreshProjectBrowser();

            int isTimedout;
            try
            {
                // The true argument is Print's use-current-print-settings flag, set just above.
                // Only an AggregateException whose last inner exception is a Revit
                // ApplicationException is mapped to PdfPrintException; other aggregates propagate
                // unchanged.
                Utils.Retry.Do(() => document.Print(viewSetToPrint, true), TimeSpan.Zero, 3);
            }
            catch (AggregateException e)
            when (e.InnerExceptions.Last() is ApplicationException)
            {
                throw new PdfPrintException(Resources.PdfPrinting_ErrorMessage_RevitGeneralPrintError, e);
            }
            catch (ApplicationException e)
            {
                // A bare Revit ApplicationException gets the same message as the aggregate case.
                throw new PdfPrintException(Resources.PdfPrinting_ErrorMessage_RevitGeneralPrintError, e);
            }

            // Blocks this thread until Nova reports the file saved or the timeout passes;
            // isTimedout comes back nonzero on timeout.
            novaOptions.WaitForNovaEvent(pdfWaitForFileTimeout, out isTimedout);

            if (isTimedout != 0)
                throw new PdfPrintException(Resources.PdfPrinting_ErrorMessage_TimeoutWhileWaitingForPrintedFile);

            // The saved event alone does not count as success; the file must also exist at the
            // path computed above.
            if (!File.Exists(printedSheetInfo.PdfFilePath))
                throw new PdfPrintException(Resources.PdfPrinting_ErrorMessage_PdfFileMissingAfterPrint);
        }

        private static void RefreshProjectBrowser()
        {
            // Shows Revit's built-in Project Browser pane; runs before every print.
            new DockablePane(BuiltInDockablePanes.ProjectBrowser).Show();
        }

        /// <summary>
        /// The driver is selected once per document through InitializeRevitPrintManager, but these
        /// parameters are applied on every call because each sheet carries its own paper size and
        /// orientation.
        /// </summary>
        private void ConfigureRevitPrintSettings(PaperSettings sizeWithOrientation)
        {
            var printManager = InitializeRevitPrintManager(document);
            printManager.CombinedFile = true;

            var printSetting = printManager.PrintSetup.CurrentPrintSetting;
            var printSettings = printSetting.PrintParameters;
            printSettings.HiddenLineViews = HiddenLineViewsType.VectorProcessing;
            printSettings.ZoomType = ZoomType.Zoom;
            printSettings.Zoom = 100;
            printSettings.PaperPlacement = PaperPlacementType.Center;
            printSettings.PaperSize = sizeWithOrientation.PaperSize;
            printSettings.PageOrientation = sizeWithOrientation.Orientation;
            // Apply pushes the edited parameters into the current setting before it is saved, and
            // each call leaves another GUID-named print setting in the document.
            printManager.Apply();

            // odd api of saving to a setting that has the same properties as saveto current settings below
            printManager.PrintSetup.SaveAs(Guid.NewGuid().ToString());
        }

        /// <summary>
        /// Selects the PDF printer as Revit's print driver once per document, cached in static
        /// fields; a later call with an equal document returns its PrintManager untouched. If
        /// selection throws, the cache flags stay unset and the next call tries again.
        /// </summary>
        public static PrintManager InitializeRevitPrintManager(Document document)
        {
            if (_isRevitPrintManagerInitialized && document.Equals(_revitPrintManagerInitializedDocument))
                return document.PrintManager;

            // The Windows default printer is switched to the PDF printer only when the two names
            // differ after trimming and ignoring case, and the finally block switches it back, so
            // the change lasts only for this setup.
            var changedSystemDefaultPrinter = false;
            var pdfPrinterName = GetPrinterName();
            var systemDefaultPrinter = new PrinterSettings().PrinterName;
            try
            {
                if (!systemDefaultPrinter.Trim().Equals(pdfPrinterName.Trim(), StringComparison.OrdinalIgnoreCase))
                {
                    SetWindowsDefaultPrinter(pdfPrinterName);
                    changedSystemDefaultPrinter = true;
                }

                var printManager = document.PrintManager;
                // The in-session print setting is made current before the driver is changed.
                printManager.PrintSetup.CurrentPrintSetting = printManager.PrintSetup.InSession;
                // Note: Revit 2019+ PrintManager.SelectNewPrintDriver drops the driver name part of 
                // PrinterName and invokes Print spool... this was fixed in 2020 and later
                printManager.SelectNewPrintDriver(pdfPrinterName);

                _isRevitPrintManagerInitialized = true;
                _revitPrintManagerInitializedDocument = document;
                return printManager;
            }
            finally
            {
                // Restoring runs even when selecting the driver fails; a failure to restore is
                // swallowed so it replaces neither the original exception nor the returned print
                // manager.
                if (changedSystemDefaultPrinter)
                {
                    try
                    {
                        SetWindowsDefaultPrinter(systemDefaultPrinter);
                    }
                    catch (Exception)
                    { }
                }
            }
        }

        /// <summary>
        /// Sets the Windows default printer by running rundll32 with PrintUIEntry /y /n and waiting
        /// for it to exit. Double quotes are removed because the name is wrapped in quotes on the
        /// command line, and a null name becomes an empty argument.
        /// </summary>
        private static void SetWindowsDefaultPrinter(string printerName)
        {
            var safePrinterName = (printerName ?? string.Empty).Replace("\"", string.Empty);
            var start = new ProcessStartInfo();
            start.FileName = "rundll32";
            start.Arguments = "printui.dll,PrintUIEntry /y /n \"" + safePrinterName + "\"";
            start.UseShellExecute = true;
            // Process.Start may return null when no new process is started, and then there is
            // nothing to wait for.
            Process.Start(start)?.WaitForExit();
        }

        /// <summary>
        /// Option 104 receives the bare file name and the profile is saved at once, so each
        /// PrintSheet call replaces the previous sheet's name.
        /// </summary>
        private void SetPdfOutputFilenameInActiveProfile(string outputFilename)
        {
            novaOptions.SetOptionString(104, outputFilename);
            novaOptions.SaveProfile();
        }

        /// <summary>
        /// hh is the 12-hour clock, so 14:05:09 and 02:05:09 both give 020509; the five GUID
        /// characters keep such names apart. The display name, e.g. "A101 - Plan", goes through
        /// PathUtils.SanitizeFilename with '_' and 160 before ".pdf" is added.
        /// </summary>
        private static string GenerateOutputFilename(PrintedSheetInfo sheetInfo)
        {
            return $"JalsaBex_Sheet_{DateTime.Now:yyyyMMdd_hhmmss}_{Guid.NewGuid().ToString().Substring(0, 5)}_{PathUtils.SanitizeFilename(sheetInfo.SheetViewModel.DisplayName, '_', 160)}.pdf";
        }

        /// <summary>
        /// Disposing an instance that never printed does nothing, since no profile was created.
        /// </summary>
        public void Dispose()
        {
            TryDeleteTemporaryProfile();
        }

        /// <summary>
        /// Deletes the profile only if InitializeNovaProfile got as far as adding it; any error
        /// during deletion is swallowed so Dispose does not throw.
        /// </summary>
        private void TryDeleteTemporaryProfile()
        {
            try
            {
                if (currentProfileId != null)
                    novaOptions.DeleteProfile(currentProfileId);
            }
            catch (Exception)
            { }
        }
    }
}
