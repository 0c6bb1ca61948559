/*
 * The Navisworks version of the shared schedule job manager. It passes all its dependencies
 * unchanged to the base class. Its only own logic is turning a web API automated publish task into
 * a Navisworks scheduler job.
 */
using PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Models.Scheduling;
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.Providers;
using PriraTix.JalsaBex.Addins.Common.Scheduler;
using PriraTix.JalsaBex.Addins.Common.Services;

using JalsaBex.Common.WebAPI.Models.Model.v2;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Scheduling;

public class NavisworksScheduleJobManager : ScheduleJobManagerBase
{
    public NavisworksScheduleJobManager(
        JalsaBexApiClient apiClient,
        SchedulerPathProvider schedulerPathProvider,
        SchedulerLogger schedulerLogger,
        IConfigurationProvider configurationProvider,
        ICurrentUserProvider currentUserProvider,
        IApiContextFactory apiContextFactory) : base(
        apiClient,
        schedulerPathProvider,
        schedulerLogger,
        configurationProvider,
        currentUserProvider,
        apiContextFactory)
    {
    }

    /// <summary>
    /// The generic argument picks NavisworksSchedulerJob as the concrete job type that
    /// ToSchedulerJob builds from the task.
    /// </summary>
    protected override IfcSchedulerJobBase MapWebApiAutomatedTaskV2(PublishAutomatedTask automatedTask)
    {
        return automatedTask.ToSchedulerJob<NavisworksSchedulerJob>();
    }
}
