/*
 * Sort directions whose Display attributes name keys in the Resources class for their display
 * text. Descending is 0, so it is the default value of the enum.
 */
using System.ComponentModel.DataAnnotations;
using PriraTix.JalsaBex.Communication.ExternalServiceInterfaces.Properties;

namespace PriraTix.JalsaBex.Communication.ExternalServiceInterfaces
{
    public enum SortByDirection
    {
        [Display(Name = "Enum_SortByDirection_Descending", ResourceType = typeof(Resources))]
        Descending = 0,
        [Display(Name = "Enum_SortByDirection_Ascending", ResourceType = typeof(Resources))]
        Ascending = 1
    }
}
