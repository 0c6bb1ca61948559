namespace PriraTix.JalsaBex.Common.SharedTypes.Viewpoints
{
    /// <summary>
    /// Generic representation of a viewpoint with the minimal required information.
    /// </summary>
    public interface IGenericIssueViewpoint
    {
        /// <summary>
        /// The remote ID of the viewpoint.
        /// </summary>
        int Id { get; set; }

        /// <summary>
        /// The source of the viewpoint (BCF/3DViewer).
        /// </summary>
        SourceType Source { get; set; }

        /// <summary>
        /// The version of the viewpoint's source. (eg. BCF 2.1)
        /// </summary>
        string SourceVersion { get; set; }
    }
}
