/*
 * Reads and writes scheduler job options as single tokens of the form prefix plus value, e.g.
 * "/btps-id-42". The Default instance holds the process arguments it was created with.
 * ParseOptions returns null when no numeric job id is present, which lets CommandLineParser fall
 * back to the CommandLine library. The Build methods write the same prefixes back, quoting the
 * text values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PriraTix.JalsaBex.Addins.Common.Models.Schedule;

namespace PriraTix.JalsaBex.Addins.Common.Scheduler
{
    public class LegacyCommandLineParser
    {
        public static LegacyCommandLineParser Default { get; } = new LegacyCommandLineParser(System.Environment.GetCommandLineArgs());

        const string PUBLISH_SCHEDULER_JOB_GUID_PREFIX = "/btps-id-";
        const string PUBLISH_SCHEDULER_JOB_NAME_PREFIX = "/btps-name-";
        const string PUBLISH_SCHEDULER_JOB_EXE_PREFIX = "/btps-exe-";
        const string PUBLISH_SCHEDULER_JOB_BTENVIRONMENTID_PREFIX = "/btps-btenvironmentid-";
        const string PUBLISH_SCHEDULER_JOB_USERID_PREFIX = "/btps-userid-";
        const string PUBLISH_SCHEDULER_JOB_HUBID_PREFIX = "/btps-hubid-";
        const string PUBLISH_SCHEDULER_JOB_PROJECTID_PREFIX = "/btps-projectid-";

        private readonly string[] commandLineArgs;
        private LegacyCommandLineParser(string[] commandLineArgs)
        {
            this.commandLineArgs = commandLineArgs;
        }

        public SchedulerCommandLineOptions ParseOptions()
        {
            // The job id decides whether the arguments use this format at all; without it no
            // options object is made.
            if (GetJobIdFromCommandLineArguments() == null)
            {
                return null;
            }

            // The id is read again here; the check above guarantees a value, so the default is not
            // reached.
            return new SchedulerCommandLineOptions()
            {
                TaskId = GetJobIdFromCommandLineArguments() ?? default(int),
                TaskName = GetJobNameFromCommandLineArguments(),
                EnvironmentId = GetJalsaBexEnvironmentFromCommandLineArguments(),
                UserId = GetUserIdFromCommandLineArguments(),
                // HubId - not used
                // ProjectId - not used
                ExecutablePath = GetJobAppPathFromCommandLineArguments()
            };
        }

        private int? GetJobIdFromCommandLineArguments()
        {
            // A missing id token yields an empty string, which fails TryParse and so returns null.
            if (!int.TryParse(GetValueFromCommandLineArguments(PUBLISH_SCHEDULER_JOB_GUID_PREFIX), out int jobId))
            {
                return null;
            }

            return jobId;
        }

        private string GetJobNameFromCommandLineArguments()
        {
            return GetValueFromCommandLineArguments(PUBLISH_SCHEDULER_JOB_NAME_PREFIX);
        }

        private string GetJobAppPathFromCommandLineArguments()
        {
            return GetValueFromCommandLineArguments(PUBLISH_SCHEDULER_JOB_EXE_PREFIX);
        }

        private string GetJalsaBexEnvironmentFromCommandLineArguments()
        {
            return GetValueFromCommandLineArguments(PUBLISH_SCHEDULER_JOB_BTENVIRONMENTID_PREFIX);
        }

        private int? GetUserIdFromCommandLineArguments()
        {
            // A user id that does not parse as an integer, including an empty one, reads back as
            // null.
            if (int.TryParse(GetValueFromCommandLineArguments(PUBLISH_SCHEDULER_JOB_USERID_PREFIX), out int userId))
            {
                return userId;
            }

            return null;
        }

        private string GetValueFromCommandLineArguments(string paramName)
        {
            // Takes the first argument that starts with the prefix; later matches are ignored.
            string result = commandLineArgs.FirstOrDefault(x => x.StartsWith(paramName));
            // Replace removes every occurrence of the prefix, e.g. "/btps-id-42" with prefix
            // "/btps-id-" gives "42"; with no match the result is an empty string, never null.
            return result?.Replace(paramName, "") ?? string.Empty;
        }

        static string BuildJobGuidCommandLineArgument(int jobId)
        {
            return $"{PUBLISH_SCHEDULER_JOB_GUID_PREFIX}{jobId}";
        }

        static string BuildJobNameACommandLineArgument(string jobName)
        {
            // The value is wrapped in double quotes so a name containing spaces stays one
            // argument.
            return PUBLISH_SCHEDULER_JOB_NAME_PREFIX + "\"" + jobName + "\"";
        }

        static string BuildJobExeCommandLineArgument(string jobExe)
        {
            return PUBLISH_SCHEDULER_JOB_EXE_PREFIX + "\"" + jobExe + "\"";
        }

        static string BuildBtEnvIdCommandLineArgument(string btEnvironmentId)
        {
            return PUBLISH_SCHEDULER_JOB_BTENVIRONMENTID_PREFIX + "\"" + btEnvironmentId + "\"";
        }

        static string BuildUserIdCommandLineArgument(int? userId)
        {
            // A null userId interpolates as nothing, giving the prefix followed by two quotes,
            // which parses back as null.
            return $"{PUBLISH_SCHEDULER_JOB_USERID_PREFIX}\"{userId}\"";
        }

        /// <summary>
        /// Returns an empty string for null, though the caller only calls it with a value.
        /// </summary>
        static string BuildHubIdCommandLineArgument(int? hubId)
        {
            if (hubId != null)
            {
                return $"{PUBLISH_SCHEDULER_JOB_HUBID_PREFIX}{hubId}";
            }

            return String.Empty;
        }

        static string BuildProjectIdCommandLineArgument(int? projectId)
        {
            if (projectId != null)
            {
                return $"{PUBLISH_SCHEDULER_JOB_PROJECTID_PREFIX}{projectId}";
            }

            return String.Empty;
        }

        public string BuildCommandLineArguments(SchedulerCommandLineOptions options)
        {
            var commandLineArguments = new List<string>
            {
                BuildJobGuidCommandLineArgument(options.TaskId),
                BuildJobNameACommandLineArgument(options.TaskName),
                BuildJobExeCommandLineArgument(options.ExecutablePath),
                BuildBtEnvIdCommandLineArgument(options.EnvironmentId),
                BuildUserIdCommandLineArgument(options.UserId)
            };

            // Hub and project ids are written only when present; ParseOptions does not read them
            // back.
            if (options.HubId != null)
            {
                commandLineArguments.Add(BuildHubIdCommandLineArgument(options.HubId));
            }

            if (options.ProjectId != null)
            {
                commandLineArguments.Add(BuildProjectIdCommandLineArgument(options.ProjectId));
            }

            return string.Join(" ", commandLineArguments.ToArray());
        }

        /// <summary>
        /// Writes only the job id, environment id and user id, so name and executable path are not
        /// passed for common options.
        /// </summary>
        public string BuildCommandLineArguments(CommonCommandLineOptions options)
        {
            var commandLineArguments = new[]
            {
                BuildJobGuidCommandLineArgument(options.TaskId),
                BuildBtEnvIdCommandLineArgument(options.EnvironmentId),
                BuildUserIdCommandLineArgument(options.UserId),
            };

            return string.Join(" ", commandLineArguments);
        }
    }
}
