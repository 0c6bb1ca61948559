/*
 * Issues-per-page choices labelled from Resources. One, Two and Three carry the numbers their
 * names spell, while Auto takes 0, which is also the default value.
 */
using System.ComponentModel.DataAnnotations;
using PriraTix.JalsaBex.Common.Properties;

namespace PriraTix.JalsaBex.Common.SharedTypes.Reports
{
    public enum IssuePerPageOption
    {
        [Display(Name = nameof(Resources.IssuePerPage_Auto), ResourceType = typeof(Resources))]
        Auto = 0,
        [Display(Name = nameof(Resources.IssuePerPage_One), ResourceType = typeof(Resources))]
        One = 1,
        [Display(Name = nameof(Resources.IssuePerPage_Two), ResourceType = typeof(Resources))]
        Two = 2,
        [Display(Name = nameof(Resources.IssuePerPage_Three), ResourceType = typeof(Resources))]
        Three = 3
    }
}
