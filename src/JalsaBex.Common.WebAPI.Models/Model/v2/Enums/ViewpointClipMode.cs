namespace JalsaBex.Common.WebAPI.Models.Model.v2.Enums
{
    /// <summary>
    /// View Point ClipMode.
    /// </summary>
    public enum ViewpointClipMode
    {
        /// <summary>
        /// Undefined, no cliping.
        /// </summary>
        None = 0,

        /// <summary>
        /// SectionBox.
        /// </summary>
        SectionBox,

        /// <summary>
        /// ClippingPlanes.
        /// </summary>
        ClippingPlanes
    }
}
