namespace PriraTix.JalsaBex.Communication.ExternalServiceInterfaces
{
    /// <summary>
    /// Represents any 3D point like point of a shape or rotation in 3D.
    /// </summary>
    public interface IPoint3D
    {
        /// <summary>
        /// Each coordinate is nullable. Empty has all three null and Zero has all three zero.
        /// </summary>
        double? X { get; set; }
        double? Y { get; set; }
        double? Z { get; set; }

        /// <summary>
        /// Returns a singleton instance of a point with all properties inizialized to zero.
        /// </summary>
        IPoint3D Zero { get; }

        /// <summary>
        /// Returns a singleton instance of a point with all properties inizialized to null.
        /// </summary>
        IPoint3D Empty { get; }

        /// <summary>
        /// Returns true if all properties has value null.
        /// </summary>
        bool IsEmpty { get; }

        /// <summary>
        /// Returns true is all properties has value zero.
        /// </summary>
        bool IsZero { get; }
    }
}
