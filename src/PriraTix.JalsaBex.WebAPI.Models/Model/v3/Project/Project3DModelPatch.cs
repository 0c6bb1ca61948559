/*
 * Patch target that exposes only the site origin point.
 */
using PriraTix.JalsaBex.WebAPI.Models.Model.v2;

namespace PriraTix.JalsaBex.WebAPI.Models.Model.v3.Project
{
    public class Project3DModelPatch
    {
        public Point3D SiteOrigin { get; set; }
    }
}
