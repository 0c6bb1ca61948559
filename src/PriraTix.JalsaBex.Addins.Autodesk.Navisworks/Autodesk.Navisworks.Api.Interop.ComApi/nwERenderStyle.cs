/*
 * Lists the render style values passed through the Navisworks COM interop API.
 */
using System.Runtime.InteropServices;

namespace Autodesk.Navisworks.Api.Interop.ComApi
{
    /// <summary>
    /// Type equivalence: the CLR matches this embedded enum to other copies with this GUID and
    /// name.
    /// </summary>
    [TypeIdentifier("50667E63-6A37-5256-BE55-538C314124BD", "Autodesk.Navisworks.Api.Interop.ComApi.nwERenderStyle")]
    public enum nwERenderStyle
    {
        eRenderStyle_FULL_RENDER = 0,
        eRenderStyle_PREVIEW_RENDER = 1,
        eRenderStyle_SHADED_RENDER = 2,
        eRenderStyle_WIRE_RENDER = 3,
        eRenderStyle_HLINE_RENDER = 4,
        eRenderStyle_NUM_RENDER = 5,
    }
}
