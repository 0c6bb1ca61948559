using System.ComponentModel.DataAnnotations;

namespace JalsaBex.Common.WebAPI.Models.Model.v2.Common
{
    /// <summary>
    /// Class *NamedItem* is the common class for most Dto's.
    /// So that we can manage Dto's or Entity's asked by the client,
    /// such as IssueType or ProjectArea for UI dropdownlist can be useful.
    /// </summary>
    public class NamedItem
    {
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        [Required]
        public string Name { get; set; }
    }
}
