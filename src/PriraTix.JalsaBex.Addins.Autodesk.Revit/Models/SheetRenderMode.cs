/*
 * Lists the two ways a sheet can be rendered, vector or raster, with display names taken from
 * localized resource strings.
 */
using System.ComponentModel.DataAnnotations;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.Models
{
    public enum SheetRenderMode
    {
        [Display(Name = nameof(Resources.SheetRenderMode_Vector),
                 ResourceType = typeof(Resources))]
        Vector,

        [Display(Name = nameof(Resources.SheetRenderMode_Raster),
                 ResourceType = typeof(Resources))]
        Raster
    }
}
