using System.ComponentModel.DataAnnotations;
using JalsaBex.Common.WebAPI.Models.Common;

namespace JalsaBex.Common.WebAPI.Models.Model.v2.Common
{
    /// <summary>
    /// Class *NamedItem* is the common class for most Dto's.
    /// So that we can manage Dto's or Entity's asked by the client,
    /// such as IssueType or ProjectArea for UI dropdownlist can be useful.
    /// </summary>
    public class NamedItemId
    {
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        [Required]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        [Required]
        [Min(1)]
        public int Id { get; set; }
    }
}
