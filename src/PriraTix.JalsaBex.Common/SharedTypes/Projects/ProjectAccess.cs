namespace PriraTix.JalsaBex.Common.SharedTypes.Projects
{
    /// <summary>
    /// Project access type.
    /// </summary>
    public enum ProjectAccess
    {
        /// <summary>
        /// Private is 0, the value of an unassigned ProjectAccess.
        /// </summary>
        Private = 0,
        Limited = 1,
        Open = 2
    }
}
