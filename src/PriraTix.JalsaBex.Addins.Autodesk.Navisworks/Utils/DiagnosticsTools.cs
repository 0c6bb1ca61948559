/*
 * Collects a plain-text list of installed add-ins for a diagnostics window. It gathers subfolder
 * paths under two version-specific legacy plugin folders, plus packagecontents.xml files under the
 * roaming Autodesk ApplicationPlugins folder whose text mentions "navman" or "navsim".
 * ShowDiagnosticsWindow writes one entry per line, legacy entries first, and shows them in a modal
 * DiagnosticWindow.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using PriraTix.JalsaBex.Addins.Common.Views;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Utils
{
    public static class DiagnosticsTools
    {
        public static void ShowDiagnosticsWindow(string navisVersion)
        {
            var legacyAddins = GetLegacyAddinsInKnownFolders(navisVersion);
            var packageAddins = GetPackageContentAddins();
            var builder = new StringBuilder();

            foreach (var legacyAddin in legacyAddins)
            {
                builder.AppendLine(legacyAddin);
            }

            foreach (var packageAddin in packageAddins)
            {
                builder.AppendLine(packageAddin);
            }

            var view = new DiagnosticWindow(builder.ToString());
            // ShowDialog blocks the caller until the diagnostics window is closed.
            view.ShowDialog();
        }

        private static IList<string> GetPackageContentAddins()
        {
            // AllDirectories searches every nested folder. There is no catch around this call,
            // unlike the legacy scan, so a missing ApplicationPlugins folder makes GetFiles throw
            // out of ShowDiagnosticsWindow.
            var files = Directory.GetFiles(
                Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                    "Autodesk", "ApplicationPlugins"), "packagecontents.xml", SearchOption.AllDirectories);

            var foundAddins = new List<string>();

            foreach (var file in files)
            {
                var content = File.ReadAllText(file);
                // Lowercasing makes the match case-insensitive, so "NavMan" counts as well. The
                // text can appear anywhere in the file content.
                var lowerCaseContent = content.ToLower();

                if (lowerCaseContent.Contains("navman") || lowerCaseContent.Contains("navsim"))
                {
                    foundAddins.Add(file);
                }
            }

            return foundAddins;
        }

        private static IList<string> GetLegacyAddinsInKnownFolders(string navisVersion)
        {
            var addinFolderPaths = GetLegacyAddinsPaths(navisVersion);
            var diagnosticsInfo = new List<string>();

            foreach (var path in addinFolderPaths)
            {
                // A missing or unreadable folder throws here. The exception is only written to the
                // console and the loop goes on, so one absent folder does not hide results from
                // the other.
                try
                {
                    diagnosticsInfo.AddRange(Directory.GetDirectories(path));
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
            }

            return diagnosticsInfo;
        }

        /// <summary>
        /// Returns exactly two paths, &lt;CommonApplicationData&gt;\&lt;version&gt;\plugins and
        /// &lt;roaming ApplicationData&gt;\&lt;version&gt;\plugins. The version string is inserted
        /// as given.
        /// </summary>
        private static IList<string> GetLegacyAddinsPaths(string version)
        {
            var addinFolders = new List<string>();
            addinFolders.Add(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                version,
                "plugins"));
            addinFolders.Add(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), version,
                "plugins"));
            return addinFolders;
        }
    }
}
