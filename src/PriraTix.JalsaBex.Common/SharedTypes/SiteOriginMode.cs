namespace PriraTix.JalsaBex.Common.SharedTypes
{
    /// <summary>
    /// How the origin of a converted model's site is placed.
    /// </summary>
    public enum SiteOriginMode
    {
        Normal = 0,
        /// <summary>
        /// Implicit values follow: ForceSoftware 1, WorldOrigin 2, NoMode 3.
        /// </summary>
        ForceSoftware,
        WorldOrigin,
        NoMode
    }
}
