/*
 * Runs a scheduled publishing job configured by command-line options.
 */
using PriraTix.JalsaBex.Addins.Common.Models.Schedule;

namespace PriraTix.JalsaBex.Addins.Common.Scheduler;

public interface ISchedulePublisher
{
    Task RunJob(CommonCommandLineOptions commandLineOptions);
}
