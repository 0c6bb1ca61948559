namespace PriraTix.JalsaBex.Common.SharedTypes.Viewpoints
{
    /// <summary>
    /// Viewpoint clip mode options.
    /// </summary>
    public enum ViewpointClipMode
    {
        /// <summary>
        /// None is 0, the value of an unassigned clip mode.
        /// </summary>
        None = 0,
        SectionBox = 1,
        ClippingPlanes = 2
    }
}
