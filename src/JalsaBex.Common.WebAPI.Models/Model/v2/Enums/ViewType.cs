namespace JalsaBex.Common.WebAPI.Models.Model.v2.Enums
{
    /// <summary>
    /// View Types.
    /// </summary>
    public enum ViewType
    {
        /// <summary>
        /// Undefined.
        /// </summary>
        None = 0,

        /// <summary>
        /// TwoD.
        /// </summary>
        TwoD,

        /// <summary>
        /// ThreeD.
        /// </summary>
        ThreeD,

        /// <summary>
        /// Floor plan.
        /// </summary>
        Floorplan
    }
}
