namespace PriraTix.JalsaBex.Communication.ExternalServiceInterfaces
{
    /// <summary>
    /// Defines section box like, used in 3D viewpoint
    /// </summary>
    public interface ISectionBox
    {                
        /// <summary>
        /// Center, Rotation and Size each reuse IPoint3D, so each coordinate is nullable.
        /// </summary>
        IPoint3D Center { get; set; }
        IPoint3D Rotation { get; set; }
        IPoint3D Size { get; set; }
    }
}
