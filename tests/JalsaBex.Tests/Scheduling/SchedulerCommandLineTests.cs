/*
 * Builds the publish command line from fixed options, splits it as the process would receive it,
 * and parses it with the current and legacy parsers to check that the fields survive. The
 * scheduler's view model is then run inside a dispatcher frame, and the status events it raises
 * are collected. It runs once against a shell script that records its arguments, and once each
 * against a missing path and a non-executable path. Parsers are created through reflection, since
 * their constructors are not public, and each is given the argument array it should read.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Threading;
using JalsaBex.Common.WebAPI.Models.Model.v2.Enums;
using JalsaBexPublishScheduler;
using PriraTix.JalsaBex.Addins.Common.Models.Schedule;
using PriraTix.JalsaBex.Addins.Common.Scheduler;
using Xunit;

namespace JalsaBex.Tests.Scheduling
{
    /// <summary>
    /// The command line of an unattended publish: written into the Windows task by the add-ins' job manager, parsed by
    /// the publish scheduler, handed on to the host, and parsed back there.
    /// </summary>
    public class SchedulerCommandLineTests
    {
        /// <summary>
        /// One option set is shared by the round trips. The task name and executable path contain
        /// spaces, so quoting in the built line gets exercised.
        /// </summary>
        private static readonly SchedulerCommandLineOptions Options = new()
        {
            TaskId = 42,
            TaskName = "Nightly IFC",
            ExecutablePath = @"C:\Program Files\Autodesk\Revit 2024\Revit.exe",
            EnvironmentId = "staging",
            HubKey = "jalsabex-demo",
            ProjectId = 7,
            UserId = 12,
            UserName = "ada@example.com"
        };

        // The parsers read the process's own arguments; build them on given ones, as the process would see them.
        private static CommandLineParser Parser(bool newFormat, params string[] args) =>
            (CommandLineParser)Activator.CreateInstance(typeof(CommandLineParser), BindingFlags.NonPublic | BindingFlags.Instance, null,
                new object[] { args, newFormat }, null);

        // Splits a command line as Windows does for these arguments: on spaces outside quotes, without the quotes.
        private static string[] Arguments(string executable, string commandLine) =>
            new[] { executable }.Concat(Regex.Matches(commandLine, "(?:\"[^\"]*\"|\\S)+").Cast<Match>().Select(m => m.Value.Replace("\"", ""))).ToArray();

        [Fact]
        public void CurrentForm_SchedulerParsesWhatTheTaskHolds_AndTheHostParsesWhatItHandsOn()
        {
            // An argument-free parser is used only to build the line. The true flag selects the
            // current format.
            var taskArguments = Parser(true).BuildCommandLineArguments(Options);

            // The executable name goes first, as the first element of a real argument vector
            // would.
            var parsed = Parser(true, Arguments("JalsaBexPublishScheduler.exe", taskArguments)).ParseSchedulerOptions();

            // All eight scheduler fields must come back unchanged, including the path with spaces.
            Assert.Equal((42, "Nightly IFC", Options.ExecutablePath, "staging", "jalsabex-demo", 7, 12, "ada@example.com"),
                (parsed.TaskId, parsed.TaskName, parsed.ExecutablePath, parsed.EnvironmentId, parsed.HubKey, parsed.ProjectId, parsed.UserId, parsed.UserName));

            // As the publish scheduler starts Revit.
            var hostArguments = $"{Parser(true).BuildCommandLineArguments(parsed)} /nosplash";
            // The host side reads only the common subset of options, and it has to cope with the
            // host's own /nosplash switch mixed in.
            var common = Parser(true, Arguments("Revit.exe", hostArguments)).ParseCommonOptions();
            Assert.Equal((42, "staging", "jalsabex-demo", 7, "ada@example.com"), (common.TaskId, common.EnvironmentId, common.HubKey, common.ProjectId, common.UserName));
        }

        [Fact]
        public void WithoutATaskId_TheHostIsNotUnattended_AndTheSchedulerRefuses()
        {
            // Without a task id, the common parse returns null, which marks a start that is not
            // unattended. The scheduler parse throws instead.
            Assert.Null(Parser(true, "Revit.exe", "/nosplash").ParseCommonOptions());
            Assert.Throws<PriraTix.JalsaBex.Addins.Common.Exceptions.CommandLineParsingException>(() =>
                Parser(true, "JalsaBexPublishScheduler.exe", "--TaskName=x").ParseSchedulerOptions());
        }

        [Fact]
        public void LegacyForm_RoundTrips()
        {
            // False selects the legacy form, which writes the task id as a single /btps-id-
            // switch.
            var commandLine = Parser(false).BuildCommandLineArguments(Options);
            Assert.Contains("/btps-id-42", commandLine);

            // The legacy parser's constructor is also non-public, and it takes only the argument
            // array.
            var legacy = (LegacyCommandLineParser)Activator.CreateInstance(typeof(LegacyCommandLineParser), BindingFlags.NonPublic | BindingFlags.Instance, null,
                new object[] { Arguments("JalsaBexPublishScheduler.exe", commandLine) }, null);
            var parsed = legacy.ParseOptions();

            // Only the fields the legacy form carries are compared. Hub, project and user name are
            // left out.
            Assert.Equal((42, "Nightly IFC", Options.ExecutablePath, "staging", 12), (parsed.TaskId, parsed.TaskName, parsed.ExecutablePath, parsed.EnvironmentId, parsed.UserId));
        }

        [Fact]
        public void PublishScheduler_StartsNavisworksWithTheAutomatedPlugin_AndReportsDone()
        {
            // A fresh folder for each run keeps an earlier run's argument file from being read.
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            var roamer = Path.Combine(folder, "roamer.exe");
            var argumentsFile = Path.Combine(folder, "arguments.txt");
            // The shell script writes every argument it receives into the file, so this test needs
            // a host with sh and chmod.
            File.WriteAllText(roamer, $"#!/bin/sh\necho \"$@\" > '{argumentsFile}'\n");
            Chmod(roamer);
            // The built line has its executable path replaced with the script before parsing. The
            // script's roamer.exe name leads the scheduler to hand it the plugin arguments
            // asserted below.
            var options = Parser(true, Arguments("s.exe", Parser(true).BuildCommandLineArguments(Options).Replace(Options.ExecutablePath, roamer))).ParseSchedulerOptions();

            var reports = Run(options);

            // Exactly two events arrive, in order: Running when the process starts, then
            // Completed.
            Assert.Equal(new[] { StatusType.Running, StatusType.Completed }, reports.Select(r => r.JobStatus).ToArray());
            Assert.Equal("Publish (Nightly IFC) done", reports[1].MessageStr);
            var handedOn = File.ReadAllText(argumentsFile).Trim();
            Assert.StartsWith("-Exit -ExecuteAddInPlugin PriraTix.JalsaBexAutomatedPlugin.BIMO ", handedOn);
            // The arguments handed on still carry the common options, so the task id parses back
            // out of them.
            Assert.Equal(42, Parser(true, Arguments(roamer, handedOn)).ParseCommonOptions().TaskId);
        }

        [Fact]
        public void PublishScheduler_ReportsAMissingExecutable_AndOneThatCannotStart()
        {
            // A path that does not exist gives a single error event, with no Running event before
            // it.
            var missing = Run(new SchedulerCommandLineOptions { TaskId = 1, TaskName = "t", ExecutablePath = "/nowhere/Revit.exe" });
            Assert.Equal((StatusType.Error, "The application to publish with was not found."), (missing.Single().JobStatus, missing.Single().MessageStr));

            // GetTempFileName creates an empty file that exists but cannot run, so the failure is
            // reported as the last event.
            var notExecutable = Path.GetTempFileName();
            var failed = Run(new SchedulerCommandLineOptions { TaskId = 1, TaskName = "t", ExecutablePath = notExecutable });
            Assert.Equal((StatusType.Error, "Publish (t) failed"), (failed.Last().JobStatus, failed.Last().MessageStr));
        }

        /// <summary>
        /// Runs one job to its end on the calling thread. A nested dispatcher frame keeps pumping
        /// while events arrive, and every event is kept in order so that callers can assert on the
        /// whole sequence.
        /// </summary>
        private static System.Collections.Generic.List<PublishSchedulerEventArgs> Run(SchedulerCommandLineOptions options)
        {
            var reports = new System.Collections.Generic.List<PublishSchedulerEventArgs>();
            var frame = new DispatcherFrame();
            var viewModel = new MainWindowViewModel();
            viewModel.JobStateChanged += (_, e) =>
            {
                reports.Add(e);
                // Any status other than Running ends PushFrame. If no such event ever comes, the
                // call blocks.
                frame.Continue = e.JobStatus == StatusType.Running;
            };
            viewModel.ExecuteJobFromCommandLineArguments(options);
            Dispatcher.PushFrame(frame);
            return reports;
        }

        /// <summary>
        /// Marks the script executable and waits, so the permission change is done before the
        /// scheduler starts the script.
        /// </summary>
        private static void Chmod(string path) =>
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("chmod", $"+x \"{path}\"") { UseShellExecute = false })!.WaitForExit();
    }
}
