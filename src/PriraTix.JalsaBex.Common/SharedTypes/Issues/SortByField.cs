/*
 * Lists the issue fields available for sorting, each with a Display label taken from the Resources
 * property that nameof points to. No member sets a value, so values follow declaration order from
 * Number = 0 to IsRestricted = 13, and inserting a member shifts every later value.
 */
using System.ComponentModel.DataAnnotations;

using PriraTix.JalsaBex.Common.Properties;

namespace PriraTix.JalsaBex.Common.SharedTypes.Issues
{
    /// <summary>
    /// Enumeration representing fields that can be used for sorting.
    /// </summary>
    public enum SortByField
    {
        [Display(Name = nameof(Resources.Number), ResourceType = typeof(Resources))]
        Number,

        [Display(Name = nameof(Resources.Priority), ResourceType = typeof(Resources))]
        Priority,

        [Display(Name = nameof(Resources.Status), ResourceType = typeof(Resources))]
        Status,

        [Display(Name = nameof(Resources.Type), ResourceType = typeof(Resources))]
        Type,

        [Display(Name = nameof(Resources.Title), ResourceType = typeof(Resources))]
        Title,

        [Display(Name = nameof(Resources.CreationDate), ResourceType = typeof(Resources))]
        CreationDate,

        [Display(Name = nameof(Resources.DueDate), ResourceType = typeof(Resources))]
        DueDate,

        /// <summary>
        /// Zone is 7 here but 8 in GroupByField, so casting between the two enums by number
        /// mismatches fields.
        /// </summary>
        [Display(Name = nameof(Resources.Zone), ResourceType = typeof(Resources))]
        Zone,

        [Display(Name = nameof(Resources.Phase), ResourceType = typeof(Resources))]
        Phase,

        [Display(Name = nameof(Resources.AssignedTo), ResourceType = typeof(Resources))]
        AssignedTo,

        /// <summary>
        /// ArchiveDate reads its label from the ArchivedOn resource key, not from one matching its
        /// own name.
        /// </summary>
        [Display(Name = nameof(Resources.ArchivedOn), ResourceType = typeof(Resources))]
        ArchiveDate,

        [Display(Name = nameof(Resources.LastChanged), ResourceType = typeof(Resources))]
        LastChanged,

        [Display(Name = nameof(Resources.Custom), ResourceType = typeof(Resources))]
        Custom,

        [Display(Name = nameof(Resources.IsRestricted), ResourceType = typeof(Resources))]
        IsRestricted,
    }
}
