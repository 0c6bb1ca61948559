/*
 * User roles in a project, labelled from Resources, on the same 0, 128 and 255 codes as
 * ProjectRole, so those three cast across unchanged.
 */
using System.ComponentModel.DataAnnotations;

using PriraTix.JalsaBex.Common.Properties;

namespace PriraTix.JalsaBex.Common.SharedTypes.Projects
{
    /// <summary>
    /// Enumeration representing all possible role types for users in a project.
    /// </summary>
    public enum ProjectUserRole
    {
        [Display(Name = nameof(Resources.Role_Reader), ResourceType = typeof(Resources))]
        Reader = 0,

        /// <summary>
        /// Reviewer, at 64, sits between Reader and Editor and has no ProjectRole counterpart.
        /// </summary>
        [Display(Name = nameof(Resources.Role_Reviewer), ResourceType = typeof(Resources))]
        Reviewer = 64,

        [Display(Name = nameof(Resources.Role_Editor), ResourceType = typeof(Resources))]
        Editor = 128,

        [Display(Name = nameof(Resources.Role_Admin), ResourceType = typeof(Resources))]
        Admin = 255
    }
}
