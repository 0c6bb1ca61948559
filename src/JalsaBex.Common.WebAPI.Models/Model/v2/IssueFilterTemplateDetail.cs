/*
 * Describes a saved issue filter template. It extends IssueFilterSummary with its id, display
 * number, sort settings and matched issue ids. Its per-attribute criteria each pair a project
 * attribute with chosen predefined values or with free-form text.
 */
using System.Collections.Generic;

namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
    public class IssueFilterTemplateDetail : IssueFilterSummary
    {
        public int Id { get; set; }

        public int? DisplayNumber { get; set; }

        /// <summary>
        /// This is a public field, not a property; Newtonsoft still serializes it and reads it
        /// back.
        /// </summary>
        public List<int> IssueIds;

        public int Direction { get; set; }

        public int Field { get; set; }

        public ProjectAttributeSummary SortProjectAttribute { get; set; }

        public virtual List<IssueFilterTemplateProjectAttributeValue> IssueFilterTemplateProjectAttributeValues { get; set; }
    }

    public class IssueFilterTemplateProjectAttributeFreeFormValue
    {
        public string Value { get; set; }
    }

    public class IssueFilterTemplateProjectAttributePredefinedValue
    {
        public ProjectAttributeValue ProjectAttributeValue { get; set; }
    }

    /// <summary>
    /// One attribute criterion, which can hold both a list of predefined values and a free-form
    /// value at the same time.
    /// </summary>
    public class IssueFilterTemplateProjectAttributeValue
    {
        public ProjectAttributeSummary ProjectAttribute { get; set; }

        public List<IssueFilterTemplateProjectAttributePredefinedValue> IssueFilterTemplateProjectAttributePredefinedValues { get; set; }

        public IssueFilterTemplateProjectAttributeFreeFormValue IssueFilterTemplateProjectAttributeFreeFormValue { get; set; }
    }
}
