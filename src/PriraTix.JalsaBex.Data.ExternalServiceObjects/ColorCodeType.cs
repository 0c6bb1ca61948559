using System.ComponentModel;

namespace PriraTix.JalsaBex.Data.ExternalServiceObjects
{
    /// <summary>
    /// Colors of the issue list; the description holds the color.
    /// </summary>
    public enum ColorCodeType
    {
        /// <summary>
        /// #808080 is grey, 128 in each RGB channel.
        /// </summary>
        [Description("#808080")]
        Default = 0
    }
}
