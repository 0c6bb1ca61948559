/*
 * Diagnostics helpers. GenerateRevitAndIfcGuids writes each non-type element's UniqueId, paired
 * with an IFC-format id converted from it, to a JSON file in a folder the user picks.
 * ShowDiagnosticsWindow gathers .addin files from the legacy add-in folders for a Revit version,
 * plus packagecontents.xml files under the user's ApplicationPlugins folder that mention Revit. It
 * lists their paths one per line in a modal window.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PriraTix.JalsaBex.Addins.Autodesk.Revit.Models.DiagnosticsTools;
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using PriraTix.JalsaBex.Addins.Common.Views;
using JalsaBex.Common.BIMModeling;
using JalsaBex.Common.WebAPI.Models.Model.v2.Enums;
using Newtonsoft.Json;
using Application = Autodesk.Revit.Creation.Application;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.Utils
{
    public static class DiagnosticsTools
    {
        public static void GenerateRevitAndIfcGuids(UIDocument uiDoc)
        {
            // Only instances are collected, because element types are excluded. Each UniqueId is
            // converted by GuidConverter from the JalsaBex id format to the IFC format, and the
            // list is built before the folder dialog opens.
            var elementGuids = new FilteredElementCollector(uiDoc.Document).WhereElementIsNotElementType().ToElements()
                .ToArray()
                .Select(el => new IfcAndRevitGuid()
                {
                    IfcShortGuid = GuidConverter.Convert(el.UniqueId, ElementIdFormat.JalsaBex, ElementIdFormat.Ifc),
                    RevitId = el.UniqueId
                }).ToList();

            var browser = new System.Windows.Forms.FolderBrowserDialog()
            {
                Description = Properties.Resources.IfcAndRevitExportFolder
            };

            var dialogResult = browser.ShowDialog();
            // Any result other than OK writes nothing.
            if (dialogResult == System.Windows.Forms.DialogResult.OK)
            {
                // The file name is the document title without its extension plus
                // "_Elements_Guid.json", so the title "Tower.rvt" gives
                // "Tower_Elements_Guid.json". File.CreateText overwrites an existing file of that
                // name.
                using (var streamWriter =
                       File.CreateText(Path.Combine(browser.SelectedPath,
                           Path.GetFileNameWithoutExtension(uiDoc.Document.Title) + "_Elements_Guid.json")))
                {
                    var serializer = new JsonSerializer();
                    serializer.Serialize(streamWriter, elementGuids);
                }
            }
        }

        public static void ShowDiagnosticsWindow(string revitVersion)
        {
            // Legacy add-in paths are appended before package contents paths, so the window shows
            // them in that order.
            var legacyAddinsFoundInKnownFolders = GetLegacyAddinsInKnownFolders(revitVersion);
            var packageContentAddinsFoundInPackagesFolders = GetPackageContentAddins();

            var messageBuilder = new StringBuilder();
            foreach (var legacyAddinsInKnownFolder in legacyAddinsFoundInKnownFolders)
            {
                messageBuilder.AppendLine(legacyAddinsInKnownFolder);
            }

            foreach (var packageContentAddin in packageContentAddinsFoundInPackagesFolders)
            {
                messageBuilder.AppendLine(packageContentAddin);
            }

            var window = new DiagnosticWindow(messageBuilder.ToString());
            window.ShowDialog();
        }

        private static List<string> GetPackageContentAddins()
        {
            Environment.SpecialFolder appData = Environment.SpecialFolder.ApplicationData;
            string appDataPath = Environment.GetFolderPath(appData);

            string pluginsPath = Path.Combine(appDataPath, "Autodesk","ApplicationPlugins");
            // A missing plugins folder yields an empty list rather than an exception from
            // Directory.GetFiles.
            if (!Directory.Exists(pluginsPath))
            {
                return new List<string>();
            }

            // The search is recursive. Each match is read in full and kept only if its text
            // contains "revit" in any letter case.
            string[] packageContentPaths = Directory.GetFiles(pluginsPath, "packagecontents.xml",
                SearchOption.AllDirectories);

            var foundPackageContentList = new List<string>();
            foreach (var packageContentPath in packageContentPaths)
            {
                string text = File.ReadAllText(packageContentPath);
                if (text.Contains("revit",StringComparison.OrdinalIgnoreCase))
                {
                    foundPackageContentList.Add(packageContentPath);
                }
            }

            return foundPackageContentList;
        }

        private static List<string> GetLegacyAddinsInKnownFolders(string revitVersion)
        {
            List<string> legacyPaths = GetLegacyAddinsPaths(revitVersion);
            var listOfLegacyAddInsFoundInKnownFolders = new List<string>();
            foreach (var path in legacyPaths)
            {
                try
                {
                    // A folder that does not exist makes GetFiles throw. The exception is caught
                    // and written to the console, so the remaining paths are still searched.
                    listOfLegacyAddInsFoundInKnownFolders.AddRange(Directory.GetFiles(path, "*.addin", SearchOption.AllDirectories));
                }
                catch (Exception exception)
                {
                    Console.WriteLine(exception);
                }
            }

            return listOfLegacyAddInsFoundInKnownFolders;
        }

        /// <summary>
        /// Returns a list of paths where legacy .addin files could be found.
        /// <para>Please note that paths may not exist when validating.</para>
        /// </summary>
        /// <param name="version">Example: 2022</param>
        /// <returns></returns>
        private static List<string> GetLegacyAddinsPaths(string version)
        {
            // Three roots are searched: the machine-wide per-version Addins folder, the
            // machine-wide ApplicationPlugins folder and the user's per-version Addins folder. For
            // version "2022" the first ends in Autodesk\Revit\Addins\2022. This ApplicationPlugins
            // folder is scanned for .addin files, while GetPackageContentAddins scans the user's
            // ApplicationData copy for packagecontents.xml.
            var listOfPaths = new List<string>() { Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Autodesk", "Revit", "Addins", version) };

            listOfPaths.Add(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Autodesk", "ApplicationPlugins"));

            listOfPaths.Add(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Autodesk", "Revit", "Addins", version));

            return listOfPaths;
        }
    }
}
