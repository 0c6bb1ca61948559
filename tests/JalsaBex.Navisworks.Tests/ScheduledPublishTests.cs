/*
 * Saves a daily publish task through the replacement Web API and fetches it back with
 * NavisworksScheduleJobManager as a NavisworksSchedulerJob. The test selects a project and creates
 * the task from the job's API form in the project context. It sets a current user and builds the
 * job manager from the same client, configuration and contexts. It then asks for the job by hub,
 * project and task id. It belongs to the add-in settings collection, so it does not run at the
 * same time as another test that starts the replacement API.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using JalsaBex.Common.WebAPI.Models.Model.v2;
using JalsaBex.Common.WebAPI.Models.Model.v2.Enums;
using JalsaBex.Tests.AddinsCommon;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Models.Scheduling;
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Scheduling;
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.Models.Schedule;
using PriraTix.JalsaBex.Addins.Common.Providers;
using PriraTix.JalsaBex.Addins.Common.Scheduler;
using PriraTix.JalsaBex.Addins.Common.Utils;
using Xunit;

namespace JalsaBex.Navisworks.Tests
{
    /// <summary>
    /// The unattended publish that AutomatedExecutionPlugin runs: the task the schedule window saved (NavisworksSchedulerJob)
    /// is fetched back by NavisworksScheduleJobManager from the hub, project and task ids of the publish scheduler's command line.
    /// The rest of the run (start, publish, complete or fail) goes through the shared library's PublishViewModelBase and ProgressViewModel,
    /// WPF types that do not load under Mono.
    /// </summary>
    [Collection(AddinSettingsCollection.Name)]
    public class ScheduledPublishTests
    {
        [Fact]
        public async Task ScheduledTask_IsFetchedBackAsTheNavisworksJob()
        {
            // The replacement API lives for the using block.
            using (var api = await ReplacementWebApi.StartAsync())
            {
                // The task is created in a project context, so a project is selected first.
                await api.SelectProjectAsync();
                var saved = new NavisworksSchedulerJob
                {
                    Name = "Nightly IFC",
                    DocumentFilePath = @"C:\Models\Tower.nwd",
                    Frequency = FrequencyType.Daily,
                    BeginTime = DateTime.Today.AddHours(22),
                    EndTime = DateTime.Today.AddYears(1),
                    ScheduleDailyTrigger = new ScheduleDailyTrigger { DaysInterval = 1 },
                    SourceModels = new List<SchedulingModelPublishConfiguration>
                    {
                        new SchedulingModelPublishConfiguration { SourceModelPath = "Tower.nwd/Tower-ARC.nwc", TargetModelName = "Tower-ARC", NewModelDisciplineIds = new List<int>() },
                    },
                };
                // The job is sent in its API form, and the returned task's Id is what the job is
                // later looked up by.
                var task = await api.Addin.Client.CreateAutomatedTask<PublishAutomatedTask>(api.Contexts.CreateProjectApiContext(), saved.ToApiCreateAutomatedTask());
                var user = new CurrentUserProvider();
                // The job manager takes the current user from this provider, and the fetched job's
                // user is expected to be this one.
                user.SetCurrentUserModel(new UserApiModel(new UserDetail { Id = 7, Email = "jane.doe@example.com" }));
                // The paths and the logger come from the same add-in reference that the client
                // uses.
                var paths = new SchedulerPathProvider(api.Addin.Reference);
                var jobManager = new NavisworksScheduleJobManager(api.Addin.Client, paths, new SchedulerLogger(paths), api.Addin.Configuration, user, api.Contexts);

                // The context carries the hub, project and task id that a scheduled run would get.
                var job = await jobManager.GetJob(new AutomatedTaskApiContext(ReplacementWebApi.Hub, ReplacementWebApi.ProjectId, task.Id));

                // The job manager returns the base job type, which must be a
                // NavisworksSchedulerJob here.
                var fetched = Assert.IsType<NavisworksSchedulerJob>(job);
                // The fetched job gets the task id and hub it was stored under, keeps the saved
                // document path and its single source model, takes its user from the provider, and
                // is not marked deleted.
                Assert.Equal(task.Id, fetched.TaskId);
                Assert.Equal(ReplacementWebApi.Hub, fetched.HubKey);
                Assert.Equal(@"C:\Models\Tower.nwd", fetched.DocumentFilePath);
                Assert.Equal("Tower.nwd/Tower-ARC.nwc", Assert.Single(fetched.SourceModels).SourceModelPath);
                Assert.Equal("jane.doe@example.com", fetched.User.Email);
                Assert.False(fetched.IsDeleted);
            }
        }
    }
}
