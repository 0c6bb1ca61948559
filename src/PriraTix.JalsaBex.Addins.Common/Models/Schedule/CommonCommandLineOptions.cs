using CommandLine;

namespace PriraTix.JalsaBex.Addins.Common.Models.Schedule;

/// <summary>
/// Arguments of an unattended publish, passed as `--Name=Value` (see <see cref="Scheduler.CommandLineParser"/>).
/// Only <see cref="TaskId"/> is required: without it the host was not started by the publish scheduler.
/// </summary>
public class CommonCommandLineOptions
{
    /// <summary>
    /// The long option name is the property name, so renaming a property changes the argument the
    /// scheduler must pass. Parsing fails when TaskId is absent.
    /// </summary>
    [Option(nameof(TaskId), Required = true)]
    public int TaskId { get; set; }

    /// <summary>
    /// Unique id of the JalsaBex environment; empty for production.
    /// </summary>
    [Option(nameof(EnvironmentId))]
    public string EnvironmentId { get; set; }

    [Option(nameof(HubKey))]
    public string HubKey { get; set; }

    /// <summary>
    /// Numeric hub id of the tasks scheduled before hub keys (v2 API).
    /// </summary>
    [Option(nameof(HubId))]
    public int? HubId { get; set; }

    /// <summary>
    /// Nullable options stay null when the argument is absent.
    /// </summary>
    [Option(nameof(ProjectId))]
    public int? ProjectId { get; set; }

    /// <summary>
    /// User of the tasks scheduled before <see cref="UserName"/>.
    /// </summary>
    [Option(nameof(UserId))]
    public int? UserId { get; set; }

    [Option(nameof(UserName))]
    public string UserName { get; set; }
}
