/*
 * Lists the issue attributes that can be marked mandatory, each with a Display label read from the
 * Resources property of the same name. Values are implicit, Zone = 0 through Type = 10, so they
 * differ from same-named members elsewhere: Zone is 2 in ProjectSystemAttributeType and 8 in
 * GroupByField.
 */
using System.ComponentModel.DataAnnotations;
using PriraTix.JalsaBex.Common.Properties;

namespace PriraTix.JalsaBex.Common.SharedTypes.Issues
{
    /// <summary>
    /// Enumeration representing issue attributes that can be made mandatory.
    /// </summary>
    public enum IssueMandatoryAttributesType
    {
        [Display(Name = nameof(Resources.Zone), ResourceType = typeof(Resources))]
        Zone,
        [Display(Name = nameof(Resources.Phase), ResourceType = typeof(Resources))]
        Phase,
        [Display(Name = nameof(Resources.AssignedTo), ResourceType = typeof(Resources))]
        AssignedTo,
        [Display(Name = nameof(Resources.Priority), ResourceType = typeof(Resources))]
        Priority,
        [Display(Name = nameof(Resources.Label), ResourceType = typeof(Resources))]
        Label,
        [Display(Name = nameof(Resources.Team), ResourceType = typeof(Resources))]
        Team,
        [Display(Name = nameof(Resources.IssueGroup), ResourceType = typeof(Resources))]
        IssueGroup,
        [Display(Name = nameof(Resources.DueDate), ResourceType = typeof(Resources))]
        DueDate,
        /// <summary>
        /// Notify, value 8, and Team, value 5, have no counterpart in GroupByField.
        /// </summary>
        [Display(Name = nameof(Resources.Notify), ResourceType = typeof(Resources))]
        Notify,
        [Display(Name = nameof(Resources.Status), ResourceType = typeof(Resources))]
        Status,
        [Display(Name = nameof(Resources.Type), ResourceType = typeof(Resources))]
        Type
    }
}
