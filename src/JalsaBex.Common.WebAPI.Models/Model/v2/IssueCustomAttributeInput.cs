using PriraTix.JalsaBex.Common.SharedTypes.Projects;

namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
    /// <summary>
    /// Value given to a project custom attribute when issues are multi-edited.
    /// </summary>
    public class IssueCustomAttributeInput
    {
        public int Id { get; set; }

        public ProjectAttributeType Type { get; set; }

        /// <summary>
        /// Value is always a string, and Type gives the attribute kind it must be read as.
        /// </summary>
        public string Value { get; set; }
    }
}
