/*
 * Patch target for a 3D model revision that exposes two stored file names.
 */
using PriraTix.JalsaBex.WebAPI.Models.Model.v2;

namespace PriraTix.JalsaBex.WebAPI.Models.Model.v3.Project
{
    public class Project3DModelsRevisionPatch
    {
        public string Bt3dFileName { get; set; }
        public string IfcPropertiesFileName { get; set; }
    }
}
