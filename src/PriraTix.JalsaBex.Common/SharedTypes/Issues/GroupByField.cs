/*
 * Lists the issue fields available for grouping, each paired with a localized label. Both
 * attributes on a member take the same resource key through nameof, so renaming or removing a
 * Resources property breaks the build. DisplayAttribute gets its Name by reading the static
 * property of that name on Resources. No member sets a value, so values follow declaration order
 * from Author = 0 to Custom = 13.
 */
using System.ComponentModel.DataAnnotations;

using PriraTix.JalsaBex.Common.Properties;
using PriraTix.JalsaBex.Common.SharedTypes.DescriptionAttributes;

namespace PriraTix.JalsaBex.Common.SharedTypes.Issues
{
    /// <summary>
    /// Enumeration representing fields that can be used for grouping.
    /// </summary>
    public enum GroupByField
    {
        /// <summary>
        /// Author takes the implicit value 0, so default(GroupByField) is Author.
        /// </summary>
        [Display(Name = nameof(Resources.Author), ResourceType = typeof(Resources))]
        [LocalizedDescription(nameof(Resources.Author), typeof(Resources))]
        Author,
        [Display(Name = nameof(Resources.Priority), ResourceType = typeof(Resources))]
        [LocalizedDescription(nameof(Resources.Priority), typeof(Resources))]
        Priority,
        [Display(Name = nameof(Resources.Status), ResourceType = typeof(Resources))]
        [LocalizedDescription(nameof(Resources.Status), typeof(Resources))]
        Status,
        [Display(Name = nameof(Resources.Type), ResourceType = typeof(Resources))]
        [LocalizedDescription(nameof(Resources.Type), typeof(Resources))]
        Type,
        [Display(Name = nameof(Resources.Title), ResourceType = typeof(Resources))]
        [LocalizedDescription(nameof(Resources.Title), typeof(Resources))]
        Title,
        [Display(Name = nameof(Resources.CreationDate), ResourceType = typeof(Resources))]
        [LocalizedDescription(nameof(Resources.CreationDate), typeof(Resources))]
        CreationDate,
        [Display(Name = nameof(Resources.DueDate), ResourceType = typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DueDate), typeof(Resources))]
        DueDate,
        [Display(Name = nameof(Resources.LastChanged), ResourceType = typeof(Resources))]
        [LocalizedDescription(nameof(Resources.LastChanged), typeof(Resources))]
        LastChanged,
        /// <summary>
        /// Zone is 8 here but 7 in SortByField, so a numeric cast between the two enums does not
        /// keep the field.
        /// </summary>
        [Display(Name = nameof(Resources.Zone), ResourceType = typeof(Resources))]
        [LocalizedDescription(nameof(Resources.Zone), typeof(Resources))]
        Zone,
        [Display(Name = nameof(Resources.Phase), ResourceType = typeof(Resources))]
        [LocalizedDescription(nameof(Resources.Phase), typeof(Resources))]
        Phase,
        [Display(Name = nameof(Resources.AssignedTo), ResourceType = typeof(Resources))]
        [LocalizedDescription(nameof(Resources.AssignedTo), typeof(Resources))]
        AssignedTo,
        [Display(Name = nameof(Resources.Label), ResourceType = typeof(Resources))]
        [LocalizedDescription(nameof(Resources.Label), typeof(Resources))]
        Label,
        [Display(Name = nameof(Resources.IssueGroup), ResourceType = typeof(Resources))]
        [LocalizedDescription(nameof(Resources.IssueGroup), typeof(Resources))]
        IssueGroup,
        
        /// <summary>
        /// Custom is 13, the last value; members appended after it leave every earlier value
        /// unchanged, while one inserted above it shifts it.
        /// </summary>
        [Display(Name = nameof(Resources.Custom), ResourceType = typeof(Resources))]
        [LocalizedDescription(nameof(Resources.Custom), typeof(Resources))]
        Custom,
    }
}
