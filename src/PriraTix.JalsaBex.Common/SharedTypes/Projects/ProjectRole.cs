/*
 * Project role kinds, labelled from Resources. Values are spaced within a byte, Reader 0, Editor
 * 128, Admin 255, so numeric order matches the listed order.
 */
using System.ComponentModel.DataAnnotations;

using PriraTix.JalsaBex.Common.Properties;

namespace PriraTix.JalsaBex.Common.SharedTypes.Projects
{
    /// <summary>
    /// Enumeration representing all possible role types for projects.
    /// </summary>
    public enum ProjectRole
    {
        [Display(Name = nameof(Resources.Role_Reader), ResourceType = typeof(Resources))]
        Reader = 0,

        [Display(Name = nameof(Resources.Role_Editor), ResourceType = typeof(Resources))]
        Editor = 128,

        [Display(Name = nameof(Resources.Role_Admin), ResourceType = typeof(Resources))]
        Admin = 255
    }
}
