/*
 * Lists the fields issues can be sorted by, numbered 0 to 11, each with a Display attribute whose
 * name is a key in the Resources class.
 */
using System.ComponentModel.DataAnnotations;
using PriraTix.JalsaBex.Communication.ExternalServiceInterfaces.Properties;

namespace PriraTix.JalsaBex.Communication.ExternalServiceInterfaces
{
    public enum SortByField
    {
        /// <summary>
        /// Number is 0, the default value of the enum, so an unset SortByField means Number. Each
        /// resource key is Enum_SortByField_ followed by the member name, so a new member needs a
        /// matching entry in Resources.
        /// </summary>
        [Display(ResourceType = typeof(Resources), Name = "Enum_SortByField_Number")]
        Number = 0,
        [Display(ResourceType = typeof(Resources), Name = "Enum_SortByField_Priority")]
        Priority = 1,
        [Display(ResourceType = typeof(Resources), Name = "Enum_SortByField_Status")]
        Status = 2,
        [Display(ResourceType = typeof(Resources), Name = "Enum_SortByField_Type")]
        Type = 3,
        [Display(ResourceType = typeof(Resources), Name = "Enum_SortByField_Title")]
        Title = 4,
        [Display(ResourceType = typeof(Resources), Name = "Enum_SortByField_CreationDate")]
        CreationDate = 5,
        [Display(ResourceType = typeof(Resources), Name = "Enum_SortByField_DueDate")]
        DueDate = 6,
        [Display(ResourceType = typeof(Resources), Name = "Enum_SortByField_Zone")]
        Zone = 7,
        [Display(ResourceType = typeof(Resources), Name = "Enum_SortByField_Phase")]
        Phase = 8,
        [Display(ResourceType = typeof(Resources), Name = "Enum_SortByField_AssignedTo")]
        AssignedTo = 9,
        [Display(ResourceType = typeof(Resources), Name = "Enum_SortByField_ArchiveDate")]
        ArchiveDate = 10,
        /// <summary>
        /// LastChanged holds the highest value, 11; every value is written out explicitly, so
        /// adding or reordering members leaves the existing numbers unchanged.
        /// </summary>
        [Display(ResourceType = typeof(Resources), Name = "Enum_SortByField_LastChanged")]
        LastChanged = 11
    }
}
