/*
 * Answers Revit dialogs automatically as they appear and writes a report on each one to the
 * scheduler log. For each dialog, the handler records the dialog's and document's details, then
 * tries the result mapped to its id in RevitTaskDialogHelper.DialogResultMappings. If no result is
 * mapped or Revit refuses it, it falls back to blind handling. That means clicking OK through
 * Win32Api for one dialog id, or trying RevitTaskDialogHelper.DefaultResults in turn. The report
 * is built in a StringBuilder and logged in a finally block, so partial details still reach the
 * log when a step throws.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using PriraTix.JalsaBex.Addins.Autodesk.Revit.Utils;
using PriraTix.JalsaBex.Addins.Common.Models.Schedule;
using PriraTix.JalsaBex.Addins.Common.Providers;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit
{
    public class RevitTaskDialogHandler
    {
        private readonly SchedulerLogger logger;
        private readonly CommonCommandLineOptions commonCommandLineOptions;

        public RevitTaskDialogHandler(UIControlledApplication uiControlledApp, SchedulerLogger logger, CommonCommandLineOptions commonCommandLineOptions)
        {
            this.logger = logger;
            // Constructing the handler is what switches on automatic answering, because it
            // subscribes to the event here.
            uiControlledApp.DialogBoxShowing += UIControlledApplication_DialogBoxShowing;
            this.commonCommandLineOptions = commonCommandLineOptions;
        }

        /// <summary>
        /// Being an async void event handler, any exception must be caught inside this method,
        /// since no caller can observe it.
        /// </summary>
        private async void UIControlledApplication_DialogBoxShowing(object sender, DialogBoxShowingEventArgs dialogBoxShowingEventArgs)
        {
            var taskDialogInformation = new StringBuilder();
            taskDialogInformation.AppendLine("Revit Task Dialog Information:");

            try
            {
                var dialogId = dialogBoxShowingEventArgs.DialogId;

                // The sender is cast with as, so a sender that is not a UIApplication passes null
                // and the report shows "<unknown>" for the application and document fields.
                AppendTaskDialogInformation(taskDialogInformation, sender as UIApplication, dialogBoxShowingEventArgs, dialogId);

                // False here covers both an id with no mapping and a mapped result that Revit did
                // not accept; either way blind handling runs.
                if (!SetActionToPerform(taskDialogInformation, dialogBoxShowingEventArgs, dialogId))
                {
                    await PerformBlindHandling(taskDialogInformation, sender as UIApplication, dialogBoxShowingEventArgs, dialogId);
                }
            }
            catch (Exception e)
            {
                // With null options the ?. chain yields null, so the task id is logged as
                // "<unknown>".
                logger.DialogHandlerLogLine($"Orbital Sync Task Id: {commonCommandLineOptions?.TaskId.ToString() ?? "<unknown>"} - UIControlledApplication_DialogBoxShowing() Exception: {e}");
            }
            finally
            {
                logger.DialogHandlerLogLine(taskDialogInformation.ToString());
            }
        }

        private static bool SetActionToPerform(StringBuilder taskDialogInformation, DialogBoxShowingEventArgs args, string dialogId)
        {
            var dialogResultValue = false;

            // Only a mapped id calls OverrideResult, so unmapped ids leave dialogResultValue false
            // without touching the args.
            if (RevitTaskDialogHelper.DialogResultMappings.TryGetValue(dialogId, out var dialogResult))
            {
                dialogResultValue = ProvideResult(taskDialogInformation, args, dialogId, dialogResult);
            }

            return dialogResultValue;
        }

        private static bool ProvideResult(StringBuilder taskDialogInformation, DialogBoxShowingEventArgs args, string dialogId, TaskDialogResult result)
        {
            // The TaskDialogResult enum is passed as its integer value, and the returned bool
            // tells whether Revit accepted that result.
            var dialogResultValue = args.OverrideResult((int)result);

            taskDialogInformation.AppendLine(!dialogResultValue
                ? $" - Could not handle Revit Task Dialog Id {dialogId ?? "<unknown>"}: result {result} was not accepted."
                : $" - Revit Task Dialog Id {dialogId ?? "<unknown>"}: result {result} was accepted.");
            return dialogResultValue;
        }

        private static async Task PerformBlindHandling(StringBuilder taskDialogInformation, UIApplication uIApplication, DialogBoxShowingEventArgs args, string dialogId)
        {
            if (dialogId == "Dialog_Revit_DocWarnDialog")
            {
                // The version name is handed to ClickOk and may be null when the sender was not a
                // UIApplication.
                await Win32Api.ClickOk(uIApplication?.Application?.VersionName);

                taskDialogInformation.AppendLine($" - Revit Generic Dialog Id {dialogId}: action Win32Api.ClickOk was executed.");
            }
            else if (!RevitTaskDialogHelper.DefaultResults.Any(resultToProvide => ProvideResult(taskDialogInformation, args, dialogId, resultToProvide)))
            {
                taskDialogInformation.AppendLine($" - Generic handling of Revit Task Dialog Id {dialogId ?? "<unknown>"} failed: results default were not accepted.");
            }
        }

        private void AppendTaskDialogInformation(StringBuilder taskDialogInformation, UIApplication uIApplication, DialogBoxShowingEventArgs args, string dialogId)
        {
            // Only TaskDialogShowingEventArgs carries a Message; for other dialog kinds the cast
            // gives null and the message is reported as "<unknown>".
            var taskDialogShowingEventArgs = args as TaskDialogShowingEventArgs;

            taskDialogInformation.AppendLine($" - Revit Task Dialog Id: {args.DialogId ?? "<unknown>"}");
            // When the id has no title mapping, TryGetValue leaves dialogTitle null, which prints
            // as "<unknown>".
            RevitTaskDialogHelper.DialogTitleMappings.TryGetValue(dialogId, out var dialogTitle);
            taskDialogInformation.AppendLine($" - Revit Task Dialog Title: {dialogTitle ?? "<unknown>"}");
            taskDialogInformation.AppendLine($" - Revit Task Dialog Message: {taskDialogShowingEventArgs?.Message ?? "<unknown>"}");
            taskDialogInformation.AppendLine($" - Revit Task Dialog Cancellable: {args.Cancellable.ToString()}");
            taskDialogInformation.AppendLine($" - Revit Version Name: {uIApplication?.Application?.VersionName ?? "<unknown>"}");
            taskDialogInformation.AppendLine($" - Revit Version Build: {uIApplication?.Application?.VersionBuild ?? "<unknown>"}");
            taskDialogInformation.AppendLine($" - Revit Document File Name: {uIApplication?.ActiveUIDocument?.Document?.PathName ?? "<unknown>"}");
            taskDialogInformation.AppendLine($" - Revit Document File Title: {uIApplication?.ActiveUIDocument?.Document?.Title ?? "<unknown>"}");
            // ?. turns the whole bool-to-string chain into null when any link is missing, which is
            // what lets ?? supply "<unknown>".
            taskDialogInformation.AppendLine($" - Revit Document IsDetached: {uIApplication?.ActiveUIDocument?.Document?.IsDetached.ToString() ?? "<unknown>"}");
            taskDialogInformation.AppendLine($" - Revit Document IsWorkshared: {uIApplication?.ActiveUIDocument?.Document?.IsWorkshared.ToString() ?? "<unknown>"}");
            taskDialogInformation.AppendLine($" - Revit Document IsLinked: {uIApplication?.ActiveUIDocument?.Document?.IsLinked.ToString() ?? "<unknown>"}");
            taskDialogInformation.AppendLine($" - Revit Document IsModelInCloud: {uIApplication?.ActiveUIDocument?.Document?.IsModelInCloud.ToString() ?? "<unknown>"}");
            taskDialogInformation.AppendLine($" - Orbital Sync Hub Key: {commonCommandLineOptions?.HubKey ?? "<unknown>"}");
            // Comparing with == true covers both null options and a ProjectId with no value, so
            // .Value is read only when present.
            taskDialogInformation.AppendLine($" - Orbital Sync Project Id: {(commonCommandLineOptions?.ProjectId.HasValue == true ? commonCommandLineOptions.ProjectId.Value.ToString() : "<unknown>")}");
            taskDialogInformation.AppendLine($" - Orbital Sync Task Id: {commonCommandLineOptions?.TaskId.ToString() ?? "<unknown>"}");
            taskDialogInformation.AppendLine($" - Orbital Sync Environment Id: {commonCommandLineOptions?.EnvironmentId ?? "<unknown>"}");
            taskDialogInformation.AppendLine($" - Orbital Sync Global Authentication Username: {commonCommandLineOptions?.UserName ?? "<unknown>"}");
        }
    }
}
