/*
 * Carries the site origin mode chosen for a project conversion.
 */
using PriraTix.JalsaBex.Common.SharedTypes;

namespace PriraTix.JalsaBex.WebAPI.Models.Model.v3
{
    public class ProjectConversionDetails
    {
        public SiteOriginMode SiteOriginMode { get; set; }

        /// <summary>
        /// Accepts only ForceSoftware and Normal, so Normal returns false, and any other member or
        /// undefined number cast to the enum returns true.
        /// </summary>
        public bool IsInvalid()
        {
            return SiteOriginMode != SiteOriginMode.ForceSoftware &&
                   SiteOriginMode != SiteOriginMode.Normal;
        }
    }
}
