namespace JalsaBex.Common.WebAPI.Models.Model.v2.Enums
{
    /// <summary>
    /// Source where the issue got pushed
    /// </summary>
    public enum IssueCreationSource
    {
        /// <summary>
        /// Source not specified, will be treated as unknown.
        /// </summary>
        Unspecified = 0,

        /// <summary>
        /// Alias of Unspecified, value 0.
        /// </summary>
        None = Unspecified,

        /// <summary>
        /// Issue source is Web 3D Viewer.
        /// </summary>
        ThreeDViewer = 2,

        /// <summary>
        /// Issue source is Navisworks.
        /// </summary>
        Navisworks = 6,

        /// <summary>
        /// Issue source is Revit.
        /// </summary>
        Revit = 7,

        /// <summary>
        /// Issue source is Tekla.
        /// </summary>
        Tekla = 8,

        /// <summary>
        /// Issue source is AUTOCAD.
        /// </summary>
        AutoCad = 9,
        /// <summary>
        /// Web takes value 1 although it is declared last; values 3 to 5 are not used here.
        /// NavisworksAddin is an alias of Navisworks (6).
        /// </summary>
        Web = 1,
        NavisworksAddin = Navisworks
    }
}
