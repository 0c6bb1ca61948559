/*
 * Revit version of the scheduler job manager. It passes every dependency straight to
 * ScheduleJobManagerBase and supplies only the conversion from a version-2 automated publish task
 * to a scheduler job.
 */
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.Providers;
using PriraTix.JalsaBex.Addins.Common.Scheduler;
using PriraTix.JalsaBex.Addins.Common.Services;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.Scheduling;

public class RevitScheduleJobManager : ScheduleJobManagerBase
{
    public RevitScheduleJobManager(
        JalsaBexApiClient apiClient,
        SchedulerPathProvider schedulerPathProvider,
        SchedulerLogger schedulerLogger,
        IConfigurationProvider configurationProvider,
        ICurrentUserProvider currentUserProvider,
        IApiContextFactory apiContextFactory) :
        base(apiClient, schedulerPathProvider, schedulerLogger, configurationProvider, currentUserProvider,
            apiContextFactory)
    {
    }

    /// <summary>
    /// Override for the base class. RevitSchedulePublisher.ConfigureAdditionalPublishModules casts
    /// the job to RevitSchedulerJob, so ToSchedulerJob must produce that type or publishing fails
    /// with an InvalidCastException.
    /// </summary>
    protected override IfcSchedulerJobBase MapWebApiAutomatedTaskV2(
        global::JalsaBex.Common.WebAPI.Models.Model.v2.PublishAutomatedTask automatedTask) =>
        automatedTask.ToSchedulerJob();
}
