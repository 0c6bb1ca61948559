/*
 * Describes whether the PDF printer is installed, at which version, and whether an update applies;
 * the private constructor means instances come only from the two factory methods.
 */
using System;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.PdfPrinting
{
    public class PdfPrinterInstallationInfo
    {
        public bool IsInstalled { get; set; }
        public bool HasUpdateAvailable { get; set; }
        public Version InstalledVersion { get; set; }

        private PdfPrinterInstallationInfo()
        { }

        /// <summary>
        /// Reports an update as available and leaves InstalledVersion null, so callers check
        /// IsInstalled before reading the version.
        /// </summary>
        public static PdfPrinterInstallationInfo NotInstalled()
        {
            return new PdfPrinterInstallationInfo()
            {
                IsInstalled = false,
                HasUpdateAvailable = true
            };
        }

        public static PdfPrinterInstallationInfo Installed(Version version, bool hasUpdateAvailable)
        {
            return new PdfPrinterInstallationInfo()
            {
                IsInstalled = true,
                InstalledVersion = version,
                HasUpdateAvailable = hasUpdateAvailable,
            };
        }
    }
}
