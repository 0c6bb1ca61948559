namespace PriraTix.JalsaBex.Common.SharedTypes.Viewpoints
{
    /// <summary>
    /// Generic representation of a point in space.
    /// </summary>
    public interface IGenericPoint3D
    {
        /// <summary>
        /// The X coordinate of the point.
        /// </summary>
        double? X { get; set; }

        /// <summary>
        /// The Y coordinate of the point.
        /// </summary>
        double? Y { get; set; }

        /// <summary>
        /// The Z coordinate of the point.
        /// </summary>
        double? Z { get; set; }
    }
}
