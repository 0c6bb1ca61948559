/*
 * Chooses the ICP profile and search-sets files used by the IFC export. OverrideConfiguration
 * unpacks both files from a zip bundle into a per-user folder and touches a timestamp file.
 * LoadConfiguration returns those copies when both exist, and otherwise returns the built-in pair
 * from a Resources folder beside the add-in assembly. RevertToBuiltinConfiguration deletes only
 * the copies. The timestamp file stays, so LastConfigurationTimestamp still reports the last
 * override.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Models.IConstruct;
using PriraTix.JalsaBex.Addins.Common.Models;
using JalsaBex.Common.IO;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Services.IfcPublishing
{
    /// <summary>
    /// Uses the built-in files (<see cref="DEFAULT_ICP_CONFIG_FILE_NAME"/> and <see cref="DEFAULT_SEARCH_SETS_FILE_NAME"/>)
    /// unless they've been overriden by the user (custom profile/search sets are stored in a
    /// path under the user's %APPDATA% folder <see cref="configurationDirectoryPath"/>).
    /// </summary>
    public class IConstructIfcConfigurationService : IIfcConfigurationService
    {
        private const string DEFAULT_ICP_CONFIG_FILE_NAME = "DefaultIfcProfile.icp";
        private const string DEFAULT_SEARCH_SETS_FILE_NAME = "DefaultIfcSearchSets.nwf";

        /// <summary>
        /// Entry names a bundle must contain, which are also the names of the per-user copies.
        /// </summary>
        private const string ICP_CONFIG_FILE_NAME = "profile.icp";
        private const string SEARCH_SET_FILE_NAME = "searchSets.nwf";

        private readonly AddinReferenceBase addinReference;
        private readonly string configurationDirectoryPath;
        private readonly string modificationTimestampFilePath;
        private readonly string customIcpProfileFilePath;
        private readonly string customSearchSetsFilePath;

        /// <summary>
        /// Read from the timestamp file's last write time, in local time; null until an override
        /// has first created that file.
        /// </summary>
        public DateTime? LastConfigurationTimestamp => File.Exists(modificationTimestampFilePath)
                                                           ? (DateTime?) File.GetLastWriteTime(modificationTimestampFilePath)
                                                           : null;

        public IConstructIfcConfigurationService(AddinReferenceBase addinReference)
        {
            this.addinReference = addinReference;
            // A fixed subfolder of the roaming application-data folder, shared by the timestamp
            // file and both copies.
            configurationDirectoryPath = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                "PriraTix", "JalsaBex", "Navisworks", "iConstruct");
            modificationTimestampFilePath = Path.Combine(configurationDirectoryPath, "timestamp");
            customIcpProfileFilePath = Path.Combine(configurationDirectoryPath, ICP_CONFIG_FILE_NAME);
            customSearchSetsFilePath = Path.Combine(configurationDirectoryPath, SEARCH_SET_FILE_NAME);
        }

        /// <summary>
        /// Both copies are needed; if only profile.icp exists, LoadConfiguration falls back to the
        /// built-in pair.
        /// </summary>
        public bool IsConfigurationOverriden()
        {
            return File.Exists(customIcpProfileFilePath) && File.Exists(customSearchSetsFilePath);
        }

        public void OverrideConfiguration(IfcConfigurationFileOverride configOverride)
        {
            // Checked first so that a missing bundle raises IfcConfigurationException with its
            // path instead of an error from File.OpenRead.
            if (!File.Exists(configOverride.ConfigurationBundleFilePath))
            {
                throw new IfcConfigurationException(string.Format(
                    Properties.Resources.IConstructIfcConfigurationService_ErrorMessage_OverrideConfiguration_FileNotFound,
                    configOverride.ConfigurationBundleFilePath));
            }

            // leaveOpen is false, so disposing the archive also closes the file stream; entry
            // names are read as UTF-8.
            using (var zipArchive = new ZipArchive(File.OpenRead(configOverride.ConfigurationBundleFilePath), ZipArchiveMode.Read, false, Encoding.UTF8))
            {
                // The whole entry name is compared ignoring case, so "profile.icp" inside a
                // subfolder does not match; with duplicates the first entry wins.
                var icpEntry = zipArchive.Entries.FirstOrDefault(entry => entry.FullName.Equals(ICP_CONFIG_FILE_NAME, StringComparison.OrdinalIgnoreCase));
                var searchSetsEntry = zipArchive.Entries.FirstOrDefault(entry => entry.FullName.Equals(SEARCH_SET_FILE_NAME, StringComparison.OrdinalIgnoreCase));

                // Validated before anything is deleted, so a bundle without both entries leaves
                // the current override untouched.
                if (icpEntry == null || searchSetsEntry == null)
                {
                    throw new IfcConfigurationException("The archive is invalid; it must contain both profile.icp and searchSets.nwf files.");
                }

                if (!Directory.Exists(configurationDirectoryPath))
                {
                    Directory.CreateDirectory(configurationDirectoryPath);
                }

                // File.OpenWrite does not truncate, so without this delete a shorter new file
                // would keep the trailing bytes of the old one.
                DeleteCustomConfigurationFiles();

                // The four streams are disposed at the end of the block, which flushes both
                // destinations before the timestamp is touched.
                using (Stream icpStream = icpEntry.Open())
                using (Stream searchSetsStream = searchSetsEntry.Open())
                using (var icpDestination = File.OpenWrite(customIcpProfileFilePath))
                using (var searchSetsDestination = File.OpenWrite(customSearchSetsFilePath))
                {
                    icpStream.CopyTo(icpDestination);
                    searchSetsStream.CopyTo(searchSetsDestination);
                }
                // Reached only after both copies succeed; an exception during copying skips the
                // timestamp update.
                UpdateLastModifiedTimestampFile();
            }
        }

        public void RevertToBuiltinConfiguration()
        {
            DeleteCustomConfigurationFiles();
        }

        public IfcConfigurationManifest LoadConfiguration()
        {
            string icpProfileFilePath;
            string searchSetsXmlFilePath;

            if (IsConfigurationOverriden())
            {
                icpProfileFilePath = customIcpProfileFilePath;
                searchSetsXmlFilePath = customSearchSetsFilePath;
            }
            else
            {
                string directory = GetBuiltInConfigurationDirectory();
                icpProfileFilePath = Path.Combine(directory, DEFAULT_ICP_CONFIG_FILE_NAME);
                searchSetsXmlFilePath = Path.Combine(directory, DEFAULT_SEARCH_SETS_FILE_NAME);

                // Either built-in file missing is an error, and there is no further fallback.
                if (!File.Exists(icpProfileFilePath) || !File.Exists(searchSetsXmlFilePath))
                {
                    throw new IfcConfigurationException("Could not find built-in configuration files at the expected location.");
                }
            }

            // Arguments follow the manifest constructor's order, search sets first and profile
            // second.
            return new IfcConfigurationManifest(searchSetsXmlFilePath, icpProfileFilePath);
        }

        private void DeleteCustomConfigurationFiles()
        {
            FileUtils.DeleteIfExists(customIcpProfileFilePath);
            FileUtils.DeleteIfExists(customSearchSetsFilePath);
        }

        private void UpdateLastModifiedTimestampFile()
        {
            // An existing file only gets a new write time; otherwise File.Create makes an empty
            // file whose write time is now, and Dispose releases its handle at once.
            if (File.Exists(modificationTimestampFilePath))
            {
                File.SetLastWriteTime(modificationTimestampFilePath, DateTime.Now);
            }
            else
            {
                File.Create(modificationTimestampFilePath).Dispose();
            }
        }

        /// <summary>
        /// Resolved from the add-in assembly's location on each call, e.g. a Resources folder next
        /// to the add-in DLL.
        /// </summary>
        private string GetBuiltInConfigurationDirectory() => Path.Combine(Path.GetDirectoryName(addinReference.AddinAssembly.Location), "Resources");
    }
}
