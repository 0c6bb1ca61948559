/*
 * Supplies the user for unattended scheduler runs, resolved from command-line options or the
 * scheduler's legacy config file instead of an interactive login. The first GetCurrentUserModel
 * call loads and caches the model, so HasUserLoggedIn stays false until then. SetCurrentUserModel
 * does nothing, so the loaded user cannot be replaced from outside.
 */
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.Models.Schedule;
using PriraTix.JalsaBex.Addins.Common.Scheduler;
using JalsaBex.Common.WebAPI.Models.Model.v2;
using Newtonsoft.Json;
using System;
using System.IO;

namespace PriraTix.JalsaBex.Addins.Common.Providers
{
    public class SchedulerCurrentUserProvider : ICurrentUserProvider
    {
        private readonly SchedulerPathProvider schedulerPathProvider;
        private readonly SchedulerLogger schedulerLogger;

        public bool HasUserLoggedIn() => this.CurrentUser != null;

        public UserApiModel CurrentUser { get; private set; }

        public SchedulerCurrentUserProvider(SchedulerPathProvider schedulerPathProvider, SchedulerLogger schedulerLogger)
        {
            this.schedulerPathProvider = schedulerPathProvider;
            this.schedulerLogger = schedulerLogger;
        }

        public UserApiModel GetCurrentUserModel()
        {
            // The ??= runs the load only while CurrentUser is null, so later calls return the
            // cached model.
            return this.CurrentUser ??= this.LoadSchedulerUserApiModel();
        }

        public void SetCurrentUserModel(UserApiModel userModel)
        {
            
        }

        private UserApiModel LoadSchedulerUserApiModel()
        {
            CommonCommandLineOptions options = CommandLineParser.Default.ParseCommonOptions();
            SchedulerUser user = new SchedulerUser();
            // Precedence is a non-blank user name, then a user id, then the config file; only one
            // of name or id is filled from options, and the other keeps the SchedulerUser default.
            if (!string.IsNullOrWhiteSpace(options.UserName))
            {
                user.UserName = options.UserName;
            }
            else if (options.UserId.HasValue)
            {
                user.Id = options.UserId.Value;
            }
            else
            {
                user = this.LoadUserConfig();
            }
            
            // The scheduler user has no email, so an empty string is passed.
            return new UserApiModel(new UserDetail() { Id = user.Id , UserName = user.UserName, Email = "" });
        }

        private SchedulerUser LoadUserConfig()
        {
            try
            {
                JsonSerializerSettings jsonSerializerSettings = new JsonSerializerSettings() { Formatting = Formatting.Indented };
                // The indented formatting setting affects only serialization, not this read.
                var json = File.ReadAllText(this.schedulerPathProvider.PublishSchedulerLegacyConfigFilePath);
                return JsonConvert.DeserializeObject<SchedulerUser>(json, jsonSerializerSettings);
            }
            catch (Exception e)
            {
                // Logs and rethrows, so a missing or unreadable config file makes the user lookup
                // fail.
                this.schedulerLogger.LogLine($"GetUserConfig() Exception: {e}");
                throw;
            }
        }


    }
}
