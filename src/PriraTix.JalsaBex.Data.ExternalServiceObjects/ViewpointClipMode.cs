namespace PriraTix.JalsaBex.Data.ExternalServiceObjects
{
    /// <summary>
    /// Clipping of a viewpoint; the first values match the Web API's ViewpointClipMode.
    /// </summary>
    public enum ViewpointClipMode
    {
        None = 0,
        SectionBox = 1,
        ClipPlanes = 2,
        Box = SectionBox,
        Off = None,
        NoClipping = None,
        ClipBox = ClipPlanes,
        Planes = ClipPlanes,
        OrientedBox = SectionBox
    }
}
