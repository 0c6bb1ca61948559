/*
 * Offers three visibility filters for issues, each labelled from Resources. Values are explicit
 * and declared high to low, so default(IssueVisibilityFilter) is NonRestricted, the 0 at the end,
 * not All.
 */
using System.ComponentModel.DataAnnotations;

using PriraTix.JalsaBex.Common.Properties;

namespace PriraTix.JalsaBex.Common.SharedTypes.Issues
{
    /// <summary>
    /// Enumeration representing issues visibility filtering options.
    /// </summary>
    public enum IssueVisibilityFilter
    {
        [Display(Name = nameof(Resources.VisibilityAll), ResourceType = typeof(Resources))]
        All = 2,

        [Display(Name = nameof(Resources.VisibilityRestricted), ResourceType = typeof(Resources))]
        Restricted = 1,

        [Display(Name = nameof(Resources.VisibilityNonRestricted), ResourceType = typeof(Resources))]
        NonRestricted = 0
    }
}
