/*
 * Computes the file paths the scheduler uses. A per-user storage folder under local application
 * data holds the log files. The executable and legacy config file sit under a root folder chosen
 * by the add-in's install type. All paths are fixed at construction, and no folder is created.
 */
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.Scheduler;
using System;
using System.IO;

namespace PriraTix.JalsaBex.Addins.Common.Providers
{
    public class SchedulerPathProvider
    {
        public string LogFilePath { get; }
        public string DialogHandlerLogFilePath { get; }
        public string PublishSchedulerExePath { get; }
        public string PublishSchedulerLegacyConfigFilePath { get; }
        public string UserStorageDirectory { get; }
        public const string PRIRATIX = "PriraTix";
        public const string JALSABEX = "JalsaBex";
        private const string PUBLISH_SCHEDULER_APP_NAME = "JalsaBexPublishScheduler";
        private const string TARGET_FRAMEWORK = "net8.0-windows";

        public SchedulerPathProvider(AddinReferenceBase addinReference)
        {
            this.UserStorageDirectory = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    PRIRATIX,
                    JALSABEX,
                    PUBLISH_SCHEDULER_APP_NAME,
                    TARGET_FRAMEWORK);

            // A fixed file name, so every run appends to the same general log.
            this.LogFilePath = this.UserStorageDirectory + @"\BIMTrackPublishScheduler.log";
            // Embeds the construction time to the millisecond and the command-line task id, e.g.
            // yyyyMMddTHHmmssfff_JobId_42.log; without parsed options the id is empty, giving
            // ..._JobId_.log.
            this.DialogHandlerLogFilePath = $@"{this.UserStorageDirectory}\{DateTime.Now:yyyyMMddTHHmmssfff}_JobId_{ScheduleJobManagerBase.GetCommonCommandLineOptions()?.TaskId}.log";


            // Debug installs insert a Debug folder after PriraTix and JalsaBex.
            var appPath = addinReference.InstallDirectoryInfo.LocationType == JalsaBexInstallLocation.Debug 
                ? Path.Combine(PRIRATIX, JALSABEX,"Debug", PUBLISH_SCHEDULER_APP_NAME, TARGET_FRAMEWORK) 
                : Path.Combine(PRIRATIX, JALSABEX, PUBLISH_SCHEDULER_APP_NAME, TARGET_FRAMEWORK);
            string appDataFolderPath = "";
            // Program data is used for all-users installs, roaming data for current-user installs
            // and local data for debug; any other value leaves the root empty, so the combined
            // path is relative.
            switch (addinReference.InstallDirectoryInfo.LocationType)
            {
                case JalsaBexInstallLocation.AllUsers:
                    appDataFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                    break;
                case JalsaBexInstallLocation.CurrentUser:
                    appDataFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                    break;
                case JalsaBexInstallLocation.Debug:
                    appDataFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                    break;
            }

            var platformExecutablePath = Path.Combine(appDataFolderPath, appPath);
            // The config and executable share one folder and are named after the scheduler app,
            // with .config and .exe.
            PublishSchedulerLegacyConfigFilePath = $@"{platformExecutablePath}\{PUBLISH_SCHEDULER_APP_NAME}.config";

            this.PublishSchedulerExePath = $@"{platformExecutablePath}\{PUBLISH_SCHEDULER_APP_NAME}.exe";
        }
    }
}
