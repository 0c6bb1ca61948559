/*
 * Saves and loads clash export settings as JSON files, one per selected project, in a subfolder of
 * the add-in's roaming directory. Loading first tries the current project's file. If that file
 * does not exist, it uses whichever JSON file in the folder was written most recently, possibly
 * another project's, and finally built-in defaults when nothing can be read.
 */
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Clash.Dtos;
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.Providers;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Clash.Services
{
    public class ClashSettingsStore
    {
        /// <summary>
        /// Sub-directory name to store clash settings in plugin roaming directory.
        /// </summary>
        private const string SUBDIRECTORY_NAME = "ClashSettings";

        private readonly string directoryPath;

        private readonly ICurrentProjectAndHubContextProvider currentProjectAndHubContextProvider;

        public ClashSettingsStore(
            LocalSettingsStoreProvider settingsStoreProvider,
            ICurrentProjectAndHubContextProvider currentProjectAndHubContextProvider
        )
        {
            this.currentProjectAndHubContextProvider = currentProjectAndHubContextProvider;
            this.directoryPath = Path.Combine(settingsStoreProvider.AddinSpecificRoamingDirectoryPath, SUBDIRECTORY_NAME);
        }

        public void SaveClashSettings(PersistedClashProperties clashSettings)
        {
            // The folder is created on each save because it may not exist yet; the call does
            // nothing if it already exists.
            Directory.CreateDirectory(directoryPath);

            var filePath = this.GetSettingsFilePathForProjectId();
            File.WriteAllText(filePath, JsonConvert.SerializeObject(clashSettings));
        }

        public PersistedClashProperties GetClashSettings()
        {
            PersistedClashProperties persistedClashProperties = null;

            // The path is computed outside the try block, so a failure reading the selected
            // project's id reaches the caller.
            var filePath = this.GetSettingsFilePathForProjectId();
            try
            {
                if (!File.Exists(filePath))
                {
                    filePath = GetLastSavedSettingsFilePath();
                }

                if (filePath is not null)
                {
                    persistedClashProperties = JsonConvert.DeserializeObject<PersistedClashProperties>(File.ReadAllText(filePath));
                }
            }
            catch (System.Exception)
            {
            }

            // Defaults are returned when no file is found, when reading or parsing throws (those
            // errors are swallowed above), or when the JSON deserializes to null.
            return persistedClashProperties ?? GetDefaultClashSettings();
        }

        /// <returns>
        /// Returns the settings file path that belongs to the selected JalsaBex project.
        /// </returns>
        private string GetSettingsFilePathForProjectId()
        {
            // Example: a selected project with id abc maps to ClashSettings/project-abc.json under
            // the roaming directory.
            return Path.Combine(this.directoryPath, $"project-{this.currentProjectAndHubContextProvider.SelectedProject.Id}.json");
        }

        /// <returns>
        /// Returns the settings file path last modified.
        /// </returns>
        private string GetLastSavedSettingsFilePath()
        {
            var directory = new DirectoryInfo(directoryPath);
            FileInfo file = null;
            if (directory.Exists)
            {
                // Only *.json files are considered, newest LastWriteTime first.
                file = directory.GetFiles("*.json")
                    .OrderByDescending(f => f.LastWriteTime)
                    .FirstOrDefault();
            }
            // Returns null when the folder is missing or holds no JSON file, which the caller
            // treats as no saved settings.
            return file?.FullName;
        }

        private static PersistedClashProperties GetDefaultClashSettings()
        {
            // Defaults group issues by clash test name, export Reviewed, Approved and Resolved
            // results, and list no properties to export or override.
            return new PersistedClashProperties
            {
                ClashSettings = new ClashToIssueSettingsDto
                {
                    UseClashTestNameAsGroup = true,
                },
                StatusesToExport = new()
                {
                    global::Autodesk.Navisworks.Api.Clash.ClashResultStatus.Reviewed,
                    global::Autodesk.Navisworks.Api.Clash.ClashResultStatus.Approved,
                    global::Autodesk.Navisworks.Api.Clash.ClashResultStatus.Resolved,
                },
                PropertiesToExport = [],
                DefaultPropertiesToOverride = [],
            };
        }
    }
}
