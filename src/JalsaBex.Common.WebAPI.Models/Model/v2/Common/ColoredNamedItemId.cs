using System.ComponentModel.DataAnnotations;
using JalsaBex.Common.WebAPI.Models.Common;
using JalsaBex.Common.WebAPI.Models.Properties;

namespace JalsaBex.Common.WebAPI.Models.Model.v2.Common
{
    /// <summary>
    /// Class *ColorNamedItem* is the common class for most Dto's.
    /// So that we can manage Dto's or Entity's asked by the client,
    /// such as IssueType or ProjectArea for UI dropdownlist can be useful.
    /// </summary>
    public class ColoredNamedItemId : NamedItemId
    {
        /// <summary>
        /// Gets or sets the Color.
        /// </summary>
        [Required]
        [RegularExpression(@"^#([A-Fa-f0-9]{6}|[A-Fa-f0-9]{3})$", ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = nameof(Resources.HexColorNeeded))]
        public string Color { get; set; }
    }
}
