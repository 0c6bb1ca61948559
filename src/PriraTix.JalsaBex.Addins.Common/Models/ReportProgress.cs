/*
 * A progress update: title, current step and an optional percentage.
 */
namespace PriraTix.JalsaBex.Addins.Common.Models;

public class ReportProgress
{
    public string Title { get; set; }

    public string CurrentStep { get; set; }

    public int? ProgressPercentage { get; set; }
}
