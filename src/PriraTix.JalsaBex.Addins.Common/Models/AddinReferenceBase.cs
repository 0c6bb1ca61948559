/*
 * Base description of an add-in. Subclasses supply the assembly, type, mode, feature and version
 * values, and this class derives the display name, version and title from them. The install
 * location is worked out once, in the constructor, by testing where this shared library's assembly
 * sits on disk: first against the machine-wide folders, then against a per-user plug-in folder.
 * Assembly attributes are read on first use and cached. ShutdownApplicationGracefully asks the
 * process to close its main window instead of ending the process.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using PriraTix.ComponentModel.Annotations.Extensions;
using JalsaBex.Common.IO;
using JalsaBex.Common.WebAPI.Models.Model.v2.Enums;

namespace PriraTix.JalsaBex.Addins.Common.Models
{
    public abstract class AddinReferenceBase
    {
        /// <summary>
        /// Filled on the first read of AddinAssemblyCustomAttributes and null until then.
        /// </summary>
        private object[] addinAssemblyCustomAttributes;

        /// <summary>
        /// Read through AttributeHelper from the description attribute on the AddinType enum value.
        /// </summary>
        public string DisplayName => AttributeHelper.GetDescriptionAttribute<SettingsAddinType>(AddinType);

        public abstract SupportedFeatures SupportedFeatures { get; }

        public abstract SettingsAddinType AddinType { get; }

        public abstract IssueCreationSource IssueCreationSource { get; }

        public abstract AddinMode AddinMode { get; }

        public abstract Assembly AddinAssembly { get; }

        public abstract string SoftwareReleaseVersion { get; }

        public abstract string SoftwareRuntimeName { get; }

        public AddinInstallDirectoryInfo InstallDirectoryInfo { get; }

        /// <summary>
        /// The add-in assembly's full version as text, for example 1.2.3.4.
        /// </summary>
        public string BaseAssemblyVersion => AddinAssembly.GetName().Version.ToString();

        /// <summary>
        /// Null when the assembly has no title attribute. Otherwise it is the title with the
        /// trademark and registered signs removed.
        /// </summary>
        public string BaseAssemblyTitle => (AddinAssemblyCustomAttributes?.FirstOrDefault(prop => prop is AssemblyTitleAttribute)
            as AssemblyTitleAttribute)?.Title.Replace("™", "").Replace("®", "");

        public abstract string TryConvertFromMeters(double? value);

        private object[] AddinAssemblyCustomAttributes
        {
            get { return addinAssemblyCustomAttributes ??= AddinAssembly.GetCustomAttributes(inherit: false); }
        }

        protected AddinReferenceBase()
        {
            // Runs before any derived constructor body. GetInstallLocation touches no subclass
            // member, so it is safe at this point.
            InstallDirectoryInfo = GetInstallLocation();
        }

        private static AddinInstallDirectoryInfo GetInstallLocation()
        {
            // GetExecutingAssembly returns the assembly holding this code, so the folder tested
            // belongs to this shared library, not to the subclass's AddinAssembly.
            var assemblyDirectory = global::JalsaBex.Common.Reflection.AssemblyExtensions.GetDirectoryPath(Assembly.GetExecutingAssembly());

            var currentUserPath = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                "Autodesk",
                "ApplicationPlugins");

            var allUsersLocation = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            var allUsersx86Location = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);
            var allUsersx64Location = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);

            // Machine-wide folders are tested before the per-user plug-in folder. Any folder
            // outside all four is classed as Debug.
            if (PathUtils.IsPathSubfolderOf(assemblyDirectory, allUsersLocation) ||
                PathUtils.IsPathSubfolderOf(assemblyDirectory, allUsersx64Location) ||
                PathUtils.IsPathSubfolderOf(assemblyDirectory, allUsersx86Location))
            {
                return new AddinInstallDirectoryInfo { LocationType = JalsaBexInstallLocation.AllUsers };
            }
            else if (PathUtils.IsPathSubfolderOf(assemblyDirectory, currentUserPath))
            {
                return new AddinInstallDirectoryInfo { LocationType = JalsaBexInstallLocation.CurrentUser };
            }

            return new AddinInstallDirectoryInfo { LocationType = JalsaBexInstallLocation.Debug };
        }

        public virtual void ShutdownApplicationGracefully()
        {
            var process = Process.GetCurrentProcess();
            // CloseMainWindow only sends a close request and its result is ignored, so the process
            // keeps running if there is no main window or the window refuses to close.
            process.CloseMainWindow();
        }
    }
}
