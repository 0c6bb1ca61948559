/*
 * Industries a user can work in, each labelled from the Resources property named Industry_ plus
 * the member name. Values are explicit and run from 1 to 13 in declaration order. No member is 0,
 * so default(UserIndustry) or an unset integer converts to a value that Enum.IsDefined rejects.
 */
using System.ComponentModel.DataAnnotations;

using PriraTix.JalsaBex.Common.Properties;

namespace PriraTix.JalsaBex.Common.SharedTypes.Users
{
    /// <summary>
    /// Represent various industries that user works in.
    /// </summary>
    public enum UserIndustry
    {
        [Display(Name = nameof(Resources.Industry_Architecture), ResourceType = typeof(Resources))]
        Architecture = 1,

        [Display(Name = nameof(Resources.Industry_BIMConsulting), ResourceType = typeof(Resources))]
        BIMConsulting = 2,

        [Display(Name = nameof(Resources.Industry_ConstructionManager), ResourceType = typeof(Resources))]
        ConstructionManager = 3,

        [Display(Name = nameof(Resources.Industry_Education), ResourceType = typeof(Resources))]
        Education = 4,

        [Display(Name = nameof(Resources.Industry_Engineering), ResourceType = typeof(Resources))]
        Engineering = 5,

        [Display(Name = nameof(Resources.Industry_GeneralContractorBuildingOperationAndMaintenance), ResourceType = typeof(Resources))]
        GeneralContractorBuildingOperationAndMaintenance = 6,

        [Display(Name = nameof(Resources.Industry_Manufacturing), ResourceType = typeof(Resources))]
        Manufacturing = 7,

        [Display(Name = nameof(Resources.Industry_Owner), ResourceType = typeof(Resources))]
        Owner = 8,

        [Display(Name = nameof(Resources.Industry_QualityControlConsulting), ResourceType = typeof(Resources))]
        QualityControlConsulting = 9,

        [Display(Name = nameof(Resources.Industry_TradesAndSubContrators), ResourceType = typeof(Resources))]
        TradesAndSubContrators = 10,

        [Display(Name = nameof(Resources.Industry_SoftwareVendor), ResourceType = typeof(Resources))]
        SoftwareVendor = 11,

        [Display(Name = nameof(Resources.Industry_UrbanPlanning), ResourceType = typeof(Resources))]
        UrbanPlanning = 12,

        /// <summary>
        /// Other holds 13, the highest code. Since every value is fixed, inserting a member shifts
        /// nothing, and a new industry needs its own unused explicit number.
        /// </summary>
        [Display(Name = nameof(Resources.Industry_Other), ResourceType = typeof(Resources))]
        Other = 13,
    }
}
