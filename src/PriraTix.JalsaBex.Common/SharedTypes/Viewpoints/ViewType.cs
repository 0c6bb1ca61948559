namespace PriraTix.JalsaBex.Common.SharedTypes.Viewpoints
{
    /// <summary>
    /// Viewpoint view type options.
    /// </summary>
    public enum ViewType
    {
        /// <summary>
        /// None is 0, the value of an unassigned ViewType.
        /// </summary>
        None = 0,
        TwoD = 1,
        ThreeD = 2
    }
}
