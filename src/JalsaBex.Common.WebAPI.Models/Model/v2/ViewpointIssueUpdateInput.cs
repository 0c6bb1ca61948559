using PriraTix.JalsaBex.Common.SharedTypes;

namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
    /// <summary>
    /// Minimum amount of properties for viewpoint that updates associated issue
    /// </summary>
    public class ViewpointIssueUpdateInput
    {
        /// <summary>
        /// Viewpoint Id
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// Viewpoint is annotated
        /// </summary>
        public bool IsAnnotated { get; set; }
        /// <summary>
        /// Source type of viewpoint (for client information only)
        /// </summary>
        public SourceType SourceType { get; set; } = SourceType.Unknown;
        /// <summary>
        /// Name of viewpoint (for client information only)
        /// </summary>
        public string ViewName { get; set; } = string.Empty;
        /// <summary>
        /// Model name (for client information only)
        /// </summary>
        public string ModelName { get; set; } = string.Empty;
    }
}
