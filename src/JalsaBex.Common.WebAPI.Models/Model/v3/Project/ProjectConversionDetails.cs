using System.ComponentModel.DataAnnotations;

using PriraTix.JalsaBex.Common.SharedTypes;

using Newtonsoft.Json;

namespace JalsaBex.Common.WebAPI.Models.Model.v3.Project
{
    /// <summary>Project conversion parameters.</summary>
    public class ProjectConversionDetails
    {
        /// <summary>
        /// SiteOriginMode is used to specify the calculation method for the IFC site origin. E.g. WorldOrigin, OriginFirstCoordinate(first coordinate of first 2D cartesian point), OriginLowestCoordinate(Lowest coordinate of all 2D cartesian points), NoMode(Don't use origin)
        /// </summary>
        /// <example>WorldOrigin</example> 
        public SiteOriginMode SiteOriginMode { get; set; }

        /// <summary>
        /// Only WorldOrigin and NoMode are accepted; OriginFirstCoordinate, OriginLowestCoordinate
        /// and any undefined numeric value all return true.
        /// </summary>
        public bool IsInvalid()
        {
            return this.SiteOriginMode != SiteOriginMode.WorldOrigin &&
                   this.SiteOriginMode != SiteOriginMode.NoMode;
        }
    }
}
