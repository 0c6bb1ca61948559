/*
 * Installation kinds; the Display names give readable labels, while Undefined is the unlabelled
 * default.
 */
using System.ComponentModel.DataAnnotations;

namespace PriraTix.JalsaBex.Addins.Common.Models;

public enum JalsaBexInstallLocation
{
    Undefined,
    [Display(Name = "MSI Bundle - All Users")]
    AllUsers,
    [Display(Name = "MSI Bundle - Current User")]
    CurrentUser,
    [Display(Name = "Debug")]
    Debug
}
