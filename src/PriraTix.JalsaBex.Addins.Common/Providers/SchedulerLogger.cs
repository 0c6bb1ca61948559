/*
 * Appends timestamped lines to two scheduler log files: a general one and a per-run dialog-handler
 * one. It can also read back or delete the dialog-handler file. Every file operation swallows its
 * exceptions, so logging never stops a job, and a failed read yields an empty string.
 */
using System;
using System.IO;

namespace PriraTix.JalsaBex.Addins.Common.Providers
{
    public class SchedulerLogger
    {
        private readonly SchedulerPathProvider schedulerPathProvider;

        public SchedulerLogger(SchedulerPathProvider schedulerPathProvider)
        {
            this.schedulerPathProvider = schedulerPathProvider;
        }

        private static void WriteLogFile(string text, string filePath)
        {
            try
            {
                // Opens in append mode and disposes after each line, so the file is created when
                // absent; a missing directory makes the write fail silently.
                using (StreamWriter writer = new StreamWriter(filePath, true))
                {
                    // The s format gives sortable local time such as yyyy-MM-ddTHH:mm:ss, followed
                    // by >> and the text.
                    writer.WriteLine($"{DateTime.Now:s} >> {text}");
                }
            }
            catch (Exception)
            {
                // ignored
            }
        }

        public void LogLine(string text)
        {
            WriteLogFile(text, this.schedulerPathProvider.LogFilePath);
        }

        public void DialogHandlerLogLine(string text)
        {
            WriteLogFile(text, this.schedulerPathProvider.DialogHandlerLogFilePath);
        }

        public string ReadDialogHandlerLogFile()
        {
            // Starts empty so a missing file or a failed read both return an empty string.
            var logContent = string.Empty;
            try
            {
                if (File.Exists(this.schedulerPathProvider.DialogHandlerLogFilePath))
                {
                    logContent = File.ReadAllText(this.schedulerPathProvider.DialogHandlerLogFilePath);
                }
            }
            catch (Exception)
            {
                // ignored
            }
            return logContent;
        }

        public void DeleteDialogHandlerLogFile()
        {
            try
            {
                if (File.Exists(this.schedulerPathProvider.DialogHandlerLogFilePath))
                {
                    File.Delete(this.schedulerPathProvider.DialogHandlerLogFilePath);
                }
            }
            catch (Exception)
            {
                // ignored
            }
        }
    }
}
