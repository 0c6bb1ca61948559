using CommandLine;

namespace PriraTix.JalsaBex.Addins.Common.Models.Schedule;

/// <summary>
/// Arguments that Windows Task Scheduler gives the publish scheduler: the common ones and the host to start.
/// </summary>
public class SchedulerCommandLineOptions : CommonCommandLineOptions
{
    /// <summary>
    /// Path of the host executable (Revit.exe, Roamer.exe) that publishes.
    /// </summary>
    [Option(nameof(ExecutablePath))]
    public string ExecutablePath { get; set; }

    /// <summary>
    /// The option's name is the property name, so renaming either property changes the arguments
    /// that existing tasks pass.
    /// </summary>
    [Option(nameof(TaskName))]
    public string TaskName { get; set; }
}
